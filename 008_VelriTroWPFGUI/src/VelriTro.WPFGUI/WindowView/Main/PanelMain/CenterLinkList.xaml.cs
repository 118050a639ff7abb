/*
 * Code-behind for a link list panel that forwards WPF routed commands (cut, copy, paste,
 * selection, link editing and making, adding or moving links) to ICommand objects on the
 * CenterLinkListModel held in DataContext. The constructor registers one lazily built
 * CommandBindingCollection on the control, so each routed command raised inside it reaches a
 * paired Action/Can handler that passes e.Parameter through to the matching view model command.
 * List box handlers keep a right-clicked selection intact and push selection changes into the view
 * model's Links. Two submenus are filled on demand: the browser menu only while a flag is set,
 * which a mediator MsgRefreshBrowsers message re-arms, and the tag menu only when the tag source's
 * ChangeCount differs from the last one seen.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using Fluent;
using WelmeLio.ApplicationCore.WPF.Commands;
using WelmeLio.Core.Architecture.ZoneManager;
using WelmeLio.Core.WPFGUI.AttachedProperties.Interfaces;
using WelmeLio.Core.WPFGUI.Behavior;
using WelmeLio.Core.WPFGUI.Behavior.DragDrop;
using WelmeLio.Core.WPFGUI.Behavior.DragDrop.Specialized;
using WelmeLio.Core.WPFGUI.Visuals;
using VelriTro.WPFGUI.Commands;
using VelriTro.WPFGUI.Contract;
using VelriTro.WPFGUI.Messages;
using VelriTro.WPFGUI.WindowView.Main.Helper;
using VelriTro.WPFGUI.WindowView.Main.PanelMain.LinkListView;

namespace VelriTro.WPFGUI.WindowView.Main.PanelMain
{
    /// <summary>
    /// Interaction logic for CenterLinkList.xaml
    /// </summary>
    public partial class CenterLinkList : UserControl, IViewModelContainer
    {
        // view/application commands via xaml commang binding
        private CommandBindingCollection _routedCommandBindings = null;
        /// <summary>
        /// True at start so the first opening of the browser submenu fills it;
        /// BrowseMenu_OnSubmenuOpened clears it after filling and Handler_MsgRefreshBrowsers sets
        /// it again.
        /// </summary>
        private bool _refreshBrowsers = true;
        /// <summary>
        /// Starts at -1 so the first tag submenu opening rebuilds the menu unless the tag source's
        /// ChangeCount is itself -1; afterwards it holds the last count the menu was built from.
        /// </summary>
        private int _tagChangeCount = -1;

        /// <summary>
        /// Constructor
        /// </summary>
        public CenterLinkList()
        {
            InitializeComponent();
            // Adds the bindings to this control's own CommandBindings, so routed commands bubbling
            // up from child elements, or targeted at this control, are handled by the methods
            // below.
            CommandBindings.AddRange(RoutedCommandBindings);

            // Subscribes this control to the application mediator; the handler does not rebuild
            // anything itself, it only marks the browser submenu for a rebuild on its next
            // opening.
            ZoneApplication.Current.Mediator.Register<MsgRefreshBrowsers>(this, Handler_MsgRefreshBrowsers);
        }

        public CenterLinkListModel ViewModel
        {
            get
            {
                // A direct cast: null DataContext gives null, while a DataContext of another type
                // throws InvalidCastException, which is why the Can handlers test for null before
                // using it.
                return (CenterLinkListModel)DataContext;
            }
        }

        /// <summary>
        /// Expose LocalViewModel for BaseViewModel
        /// </summary>
        public WelmeLio.Core.MVVM.ViewModel.BaseViewModel LocalViewModel
        {
            get
            {
                // Uses "as", so a DataContext of any other type yields null here instead of
                // throwing as ViewModel does.
                return DataContext as CenterLinkListModel;
            }
        }

        /// <summary>
        /// Get view application commands via xaml commang binding
        /// </summary>
        /// <returns></returns>
        public CommandBindingCollection RoutedCommandBindings
        {
            get
            {
                // Built on first access and then reused, so the constructor and any later caller
                // see the same collection instance.
                if (_routedCommandBindings == null)
                {
                    // Each entry pairs a routed command with an Executed handler that runs the
                    // view model command and a CanExecute handler that asks the same view model
                    // command whether it may run.
                    _routedCommandBindings = new CommandBindingCollection()
                    {
                        // routed view commands
                        new CommandBinding(ApplicationCommands.Cut, ActionCut, CanCut), 
                        new CommandBinding(ApplicationCommands.Copy, ActionCopy, CanCopy),
                        new CommandBinding(ApplicationCommands.Paste, ActionPaste, CanPaste),

                        new CommandBinding(CoreCommands.SelectAll, ActionSelectAll, CanSelectAll),
                        new CommandBinding(CoreCommands.SelectNone, ActionSelectNone, CanSelectNone),

                        // application commands -> prime commands
                        new CommandBinding(LocalCommands.AddLink, ActionAddLink, CanAddLink),
                        new CommandBinding(LocalCommands.EditItem, ActionEditLink, CanEditLink),
                        new CommandBinding(LocalCommands.DeleteItem, ActionDeleteLinks, CanDeleteLinks),
                        new CommandBinding(LocalCommands.DeleteContent, ActionDeleteContent, CanDeleteContent),

                        // make link local action
                        new CommandBinding(LocalCommands.MakeLinkActiveLocation, ActionMakeLinkActiveLocation, CanMakeLinkActiveLocation),
                        new CommandBinding(LocalCommands.MakeLinkMetaActiveLocation, ActionMakeLinkMetaActiveLocation, CanMakeLinkMetaActiveLocation),
                        new CommandBinding(LocalCommands.MakeLinkSiteLink, ActionMakeLinkSiteLink, CanMakeLinkSiteLink),
                        new CommandBinding(LocalCommands.MakeLinkOnlineLink, ActionMakeLinkOnlineLink, CanMakeLinkOnlineLink),

                        // add/move link to node/group local action
                        new CommandBinding(LocalCommands.AddLinkSiteLink, ActionAddLinkSiteLink, CanAddLinkSiteLink),
                        new CommandBinding(LocalCommands.AddLinkOnlineLink, ActionAddLinkOnlineLink, CanAddLinkOnlineLink),
                        new CommandBinding(LocalCommands.AddLinksToFolder, ActionAddLinksToFolder, CanAddLinksToFolder),
                        new CommandBinding(LocalCommands.MoveLinksToFolder, ActionMoveLinksToFolder, CanMoveLinksToFolder),
                        new CommandBinding(LocalCommands.AddLinksToQuickLinks, ActionAddLinksToQuickLinks, CanAddLinksToQuickLinks),
                        new CommandBinding(LocalCommands.MoveLinksToQuickLinks, ActionMoveLinksToQuickLinks, CanMoveLinksToQuickLinks),
                        new CommandBinding(LocalCommands.AddLinksToLandingZone, ActionAddLinksToLandingZone, CanAddLinksToLandingZone),
                        new CommandBinding(LocalCommands.MoveLinksToLandingZone, ActionMoveLinksToLandingZone, CanMoveLinksToLandingZone),
                    };
                }
                return _routedCommandBindings;
            }
        }

        #region local commands selection - view commands ----------------------------------

        private void ActionCut(object sender, ExecutedRoutedEventArgs e)
        {
            // Executed handlers here all follow this shape: pass the routed command's parameter
            // unchanged to the view model's ICommand.
            ViewModel.CommandCut.Execute(e.Parameter);
        }

        private void CanCut(object sender, CanExecuteRoutedEventArgs e)
        {
            // Returning early leaves e.CanExecute at its default of false, so every bound command
            // stays disabled until a view model is set as DataContext.
            if (ViewModel == null) return;
            e.CanExecute = ViewModel.CommandCut.CanExecute(e.Parameter);
        }

        private void ActionCopy(object sender, ExecutedRoutedEventArgs e)
        {
            ViewModel.CommandCopy.Execute(e.Parameter);
        }

        private void CanCopy(object sender, CanExecuteRoutedEventArgs e)
        {
            if (ViewModel == null) return;
            e.CanExecute = ViewModel.CommandCopy.CanExecute(e.Parameter);
        }

        private void ActionPaste(object sender, ExecutedRoutedEventArgs e)
        {
            ViewModel.CommandPaste.Execute(e.Parameter);
        }

        private void CanPaste(object sender, CanExecuteRoutedEventArgs e)
        {
            if (ViewModel == null) return;
            e.CanExecute = ViewModel.CommandPaste.CanExecute(e.Parameter);
        }

        private void ActionSelectAll(object sender, ExecutedRoutedEventArgs e)
        {
            // Selection commands go through the view model, so the view model's own selection
            // logic, not the ListBox, decides what becomes selected.
            ViewModel.CommandSelectAll.Execute(e.Parameter);
        }

        private void CanSelectAll(object sender, CanExecuteRoutedEventArgs e)
        {
            if (ViewModel == null) return;
            e.CanExecute = ViewModel.CommandSelectAll.CanExecute(e.Parameter);
        }

        private void ActionSelectNone(object sender, ExecutedRoutedEventArgs e)
        {
            ViewModel.CommandSelectNone.Execute(e.Parameter);
        }

        private void CanSelectNone(object sender, CanExecuteRoutedEventArgs e)
        {
            if (ViewModel == null) return;
            e.CanExecute = ViewModel.CommandSelectNone.CanExecute(e.Parameter);
        }

        #endregion

        #region local commands for link action support

        private void ActionAddLink(object sender, ExecutedRoutedEventArgs e)
        {
            ViewModel.CommandAddLink.Execute(e.Parameter);
        }

        private void CanAddLink(object sender, CanExecuteRoutedEventArgs e)
        {
            if (ViewModel == null) return;
            e.CanExecute = ViewModel.CommandAddLink.CanExecute(e.Parameter);
        }

        private void ActionEditLink(object sender, ExecutedRoutedEventArgs e)
        {
            // The routed command is named EditItem while the handler names speak of a link; the
            // view model's CommandEditItem is the one run.
            ViewModel.CommandEditItem.Execute(e.Parameter);
        }

        private void CanEditLink(object sender, CanExecuteRoutedEventArgs e)
        {
            if (ViewModel == null) return;
            e.CanExecute = ViewModel.CommandEditItem.CanExecute(e.Parameter);
        }

        private void ActionDeleteLinks(object sender, ExecutedRoutedEventArgs e)
        {
            // DeleteItem removes the selected links themselves, routed to CommandDeleteItem;
            // DeleteContent below goes to a separate CommandDeleteContent.
            ViewModel.CommandDeleteItem.Execute(e.Parameter);
        }

        private void CanDeleteLinks(object sender, CanExecuteRoutedEventArgs e)
        {
            if (ViewModel == null) return;
            e.CanExecute = ViewModel.CommandDeleteItem.CanExecute(e.Parameter);
        }

        private void ActionDeleteContent(object sender, ExecutedRoutedEventArgs e)
        {
            ViewModel.CommandDeleteContent.Execute(e.Parameter);
        }

        private void CanDeleteContent(object sender, CanExecuteRoutedEventArgs e)
        {
            if (ViewModel == null) return;
            e.CanExecute = ViewModel.CommandDeleteContent.CanExecute(e.Parameter);
        }

        #endregion

        #region local commands for make link action support

        /// <summary>
        /// Make a Location in link into a actual Location
        /// </summary>
        private void ActionMakeLinkActiveLocation(object sender, ExecutedRoutedEventArgs e)
        {
            // The parameter carried by the routed command, for example from a menu item's
            // CommandParameter, is passed through unchanged to the view model.
            ViewModel.CommandMakeLinkActiveLocation.Execute(e.Parameter);
        }

        private void CanMakeLinkActiveLocation(object sender, CanExecuteRoutedEventArgs e)
        {
            if (ViewModel == null) return;
            e.CanExecute = ViewModel.CommandMakeLinkActiveLocation.CanExecute(e.Parameter);
        }

        /// <summary>
        /// Make a meta Location in link into a actual Location
        /// </summary>
        private void ActionMakeLinkMetaActiveLocation(object sender, ExecutedRoutedEventArgs e)
        {
            ViewModel.CommandMakeLinkMetaActiveLocation.Execute(e.Parameter);
        }

        private void CanMakeLinkMetaActiveLocation(object sender, CanExecuteRoutedEventArgs e)
        {
            if (ViewModel == null) return;
            e.CanExecute = ViewModel.CommandMakeLinkMetaActiveLocation.CanExecute(e.Parameter);
        }

        /// <summary>
        /// Make a Location in link into a Site Link
        /// </summary>
        private void ActionMakeLinkSiteLink(object sender, ExecutedRoutedEventArgs e)
        {
            // The routed command MakeLinkSiteLink is served by the view model's
            // CommandMakeSiteLink; the names differ, so search by the view model name when
            // tracing.
            ViewModel.CommandMakeSiteLink.Execute(e.Parameter);
        }

        private void CanMakeLinkSiteLink(object sender, CanExecuteRoutedEventArgs e)
        {
            if (ViewModel == null) return;
            e.CanExecute = ViewModel.CommandMakeSiteLink.CanExecute(e.Parameter);
        }

        /// <summary>
        /// Make a Location in link into a Online Link
        /// </summary>
        private void ActionMakeLinkOnlineLink(object sender, ExecutedRoutedEventArgs e)
        {
            // Likewise MakeLinkOnlineLink maps to CommandMakeOnlineLink on the view model.
            ViewModel.CommandMakeOnlineLink.Execute(e.Parameter);
        }

        private void CanMakeLinkOnlineLink(object sender, CanExecuteRoutedEventArgs e)
        {
            if (ViewModel == null) return;
            e.CanExecute = ViewModel.CommandMakeOnlineLink.CanExecute(e.Parameter);
        }

        #endregion

        private void ActionAddLinkSiteLink(object sender, ExecutedRoutedEventArgs e)
        {
            // AddLinkSiteLink and AddLinkOnlineLink map to CommandAddSiteLink and
            // CommandAddOnlineLink, again with shorter view model names.
            ViewModel.CommandAddSiteLink.Execute(e.Parameter);
        }

        private void CanAddLinkSiteLink(object sender, CanExecuteRoutedEventArgs e)
        {
            if (ViewModel == null) return;
            e.CanExecute = ViewModel.CommandAddSiteLink.CanExecute(e.Parameter);
        }

        private void ActionAddLinkOnlineLink(object sender, ExecutedRoutedEventArgs e)
        {
            ViewModel.CommandAddOnlineLink.Execute(e.Parameter);
        }

        private void CanAddLinkOnlineLink(object sender, CanExecuteRoutedEventArgs e)
        {
            if (ViewModel == null) return;
            e.CanExecute = ViewModel.CommandAddOnlineLink.CanExecute(e.Parameter);
        }

        private void ActionAddLinksToFolder(object sender, ExecutedRoutedEventArgs e)
        {
            // Add and Move variants for folders, quick links and landing zone are bound to
            // separate view model commands, so each pair can enable and behave independently.
            ViewModel.CommandAddToFolder.Execute(e.Parameter);
        }

        private void CanAddLinksToFolder(object sender, CanExecuteRoutedEventArgs e)
        {
            if (ViewModel == null) return;
            e.CanExecute = ViewModel.CommandAddToFolder.CanExecute(e.Parameter);
        }

        private void ActionMoveLinksToFolder(object sender, ExecutedRoutedEventArgs e)
        {
            ViewModel.CommandMoveToFolder.Execute(e.Parameter);
        }

        private void CanMoveLinksToFolder(object sender, CanExecuteRoutedEventArgs e)
        {
            if (ViewModel == null) return;
            e.CanExecute = ViewModel.CommandMoveToFolder.CanExecute(e.Parameter);
        }

        private void ActionAddLinksToQuickLinks(object sender, ExecutedRoutedEventArgs e)
        {
            ViewModel.CommandAddToQuickLinks.Execute(e.Parameter);
        }

        private void CanAddLinksToQuickLinks(object sender, CanExecuteRoutedEventArgs e)
        {
            if (ViewModel == null) return;
            e.CanExecute = ViewModel.CommandAddToQuickLinks.CanExecute(e.Parameter);
        }

        private void ActionMoveLinksToQuickLinks(object sender, ExecutedRoutedEventArgs e)
        {
            ViewModel.CommandMoveToQuickLinks.Execute(e.Parameter);
        }

        private void CanMoveLinksToQuickLinks(object sender, CanExecuteRoutedEventArgs e)
        {
            if (ViewModel == null) return;
            e.CanExecute = ViewModel.CommandMoveToQuickLinks.CanExecute(e.Parameter);
        }

        private void ActionAddLinksToLandingZone(object sender, ExecutedRoutedEventArgs e)
        {
            ViewModel.CommandAddToLandingZone.Execute(e.Parameter);
        }

        private void CanAddLinksToLandingZone(object sender, CanExecuteRoutedEventArgs e)
        {
            if (ViewModel == null) return;
            e.CanExecute = ViewModel.CommandAddToLandingZone.CanExecute(e.Parameter);
        }

        private void ActionMoveLinksToLandingZone(object sender, ExecutedRoutedEventArgs e)
        {
            ViewModel.CommandMoveToLandingZone.Execute(e.Parameter);
        }

        private void CanMoveLinksToLandingZone(object sender, CanExecuteRoutedEventArgs e)
        {
            if (ViewModel == null) return;
            e.CanExecute = ViewModel.CommandMoveToLandingZone.CanExecute(e.Parameter);
        }

        /// <summary>
        /// On a mouse down take the focus
        /// </summary>
        protected override void OnMouseDown(MouseButtonEventArgs e)
        {
            // Taking focus before base handling puts keyboard focus inside this control, so
            // keyboard-triggered routed commands such as Copy route through this control's
            // bindings.
            Focus();
            base.OnMouseDown(e);
        }

        /// <summary>
        /// On right mouse select items in list box.
        /// </summary>
        private void ListBox_PreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            // must have list box
            ListBox listBox = sender as ListBox;
            if (listBox != null)
            {
                // Hit-tests at the click point relative to this control, not to the list box, to
                // find the visual directly under the mouse.
                Point currentPosition = e.GetPosition(this);
                HitTestResult hit = VisualTreeHelper.HitTest(this, currentPosition);

                // if actual item selected
                ListBoxItem currentItem = hit.VisualHit as ListBoxItem;
                // The check matches only when the visual hit is the ListBoxItem itself, not a
                // child element inside its template.
                if (currentItem != null && currentItem.IsSelected)
                {
                    // Marking the event handled on an already selected item keeps the ListBox from
                    // reducing a multi-selection to that one item, so a context menu acts on the
                    // whole selection.
                    e.Handled = true;
                }

                // focus viewer
                listBox.Focus();
            }
        }

        private void ListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Ignores senders that are not a ListBox; only LinkViewIcon items from the added and
            // removed sets are passed on.
            ListBox view = sender as ListBox;
            if (view != null)
            {
                // update group changed
                ViewModel.Links.UpdateVirtualisedViewItems(e.AddedItems.OfType<LinkViewIcon>(), e.RemovedItems.OfType<LinkViewIcon>());
                // if added 0 and removed > 1 update all selected that not in that selected based on PreviewMouse
                if (e.AddedItems.Count == 0 && e.RemovedItems.Count > 1)
                {
                    ViewModel.Links.UpdateViewItemsNotIn(view.SelectedItems.OfType<LinkViewIcon>(), false);
                }
            }
        }

        private void BrowseMenu_OnSubmenuOpened(object sender, RoutedEventArgs e)
        {
            // The menu is filled from the located resource service's InstalledBrowsers, each entry
            // wired to CommandLinkOpen.
            Fluent.MenuItem menu = sender as Fluent.MenuItem;
            // Skips the rebuild while _refreshBrowsers is false, so opening the submenu repeatedly
            // reuses the entries built last time.
            if (ViewModel != null && menu != null && _refreshBrowsers)
            {
                IVelriTroResourceService velritroResources = ZoneApplication.Current.Services.Locate<IVelriTroResourceService>();
                MenuHelper.AddMenuBrowsers(menu, velritroResources.InstalledBrowsers, ViewModel.CommandLinkOpen);
                // Cleared only after a successful fill, so a failed lookup or fill leaves the flag
                // set and the next opening tries again.
                _refreshBrowsers = false;
            }
        }

        private void TagMenu_OnSubmenuOpened(object sender, RoutedEventArgs e)
        {
            Fluent.MenuItem menu = sender as Fluent.MenuItem;
            if (ViewModel != null && menu != null)
            {
                // The tag source is asked for anew on every opening; only its ChangeCount decides
                // whether the menu is rebuilt.
                var tags = ViewModel.GetTagSource();
                // For example, a menu built at count 4 is rebuilt when the source reports 5, after
                // which 5 is stored and further openings at 5 reuse the existing entries.
                if (_tagChangeCount != tags.ChangeCount)
                {
                    _tagChangeCount = tags.ChangeCount;
                    MenuHelper.AddMenuTags(menu, tags, ViewModel.CommandLinkTag);
                }
            }
        }

        /// <summary>
        /// Returns true on every message; the only effect is re-arming the browser submenu rebuild.
        /// </summary>
        private bool Handler_MsgRefreshBrowsers(object sender, MsgRefreshBrowsers refreshBrowsers)
        {
            _refreshBrowsers = true;
            return true;
        }
    }
}
