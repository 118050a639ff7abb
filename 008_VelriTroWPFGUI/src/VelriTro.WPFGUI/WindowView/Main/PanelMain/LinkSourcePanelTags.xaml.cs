/*
 * Code-behind for the tag list panel. It maps routed commands (select all or none, delete, rename,
 * merge, removing empty or duplicate tags, and copying or moving a location) to the commands of
 * the DataContext view model, so menus and key gestures reach view-model logic through WPF command
 * routing. It also drives inline editing from the keyboard and keeps focus on the panel or list
 * box so commands route from there. It keeps a selected item's selection when the user
 * right-clicks it. A mediator message marks the browser submenu stale, and the submenu rebuilds
 * its entries from the resource service the next time it opens.
 */
using Fluent;
using WelmeLio.ApplicationCore.WPF.Commands;
using WelmeLio.Core.Architecture.ZoneManager;
using WelmeLio.Core.WPFGUI.AttachedProperties.Interfaces;
using WelmeLio.Core.MVVM.ViewModel;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using VelriTro.Storage.Contract;
using VelriTro.WPFGUI.Commands;
using VelriTro.WPFGUI.Contract;
using VelriTro.WPFGUI.Messages;
using VelriTro.WPFGUI.WindowView.Main.Helper;

namespace VelriTro.WPFGUI.WindowView.Main.PanelMain
{
    public partial class LinkSourcePanelTags : UserControl, IViewModelContainer
    {
        #region Fields

        private CommandBindingCollection _routedCommandBindings;
        /// <summary>
        /// Starts true so that the first opening of the browser submenu builds it.
        /// MenuItem_OnSubmenuOpened clears the flag and Handler_MsgRefreshBrowsers sets it again,
        /// so the menu is rebuilt only after a refresh message.
        /// </summary>
        private bool _refreshBrowsers = true;

        #endregion Fields

        #region Constructors

        public LinkSourcePanelTags()
        {
            InitializeComponent();

            // Reading RoutedCommandBindings here creates the cached collection on first access, so
            // the bindings are in place before any command query reaches the control.
            CommandBindings.AddRange(RoutedCommandBindings);

            // Subscribes this control to browser-refresh messages. The handler only sets
            // _refreshBrowsers, and the actual rebuild waits until the submenu next opens.
            ZoneApplication.Current.Mediator.Register<MsgRefreshBrowsers>(this, this.Handler_MsgRefreshBrowsers);
        }

        #endregion Constructors

        #region Properties

        public LinkSourceViewModelTags ViewModel
        {
            get
            {
                // A direct cast, so a DataContext of another type throws here while a null
                // DataContext gives null.
                return (LinkSourceViewModelTags)DataContext;
            }
        }

        #endregion Properties

        #region IViewModelContainer Members

        public BaseViewModel LocalViewModel
        {
            get { return DataContext as LinkSourceViewModelTags; }
        }

        public CommandBindingCollection RoutedCommandBindings
        {
            get
            {
                if (_routedCommandBindings == null)
                {
                    // Built once and then cached. Each entry routes one command to an Action
                    // handler that runs the matching view-model command and to a Can handler that
                    // asks that same command. Some pairs differ by name: EditItem goes to
                    // CommandTagEdit and DeleteItem goes to CommandDeleteTag.
                    _routedCommandBindings = new CommandBindingCollection
                    {
                        
                        new CommandBinding(CoreCommands.SelectAll, ActionSelectAll, CanSelectAll),
                        new CommandBinding(CoreCommands.SelectNone, ActionSelectNone, CanSelectNone),

                        new CommandBinding(LocalCommands.DeleteItem, ActionDeleteItem, CanDeleteItem),

                        new CommandBinding(LocalCommands.EditItem, ActionRenameItem, CanRenameItem),

                        new CommandBinding(LocalCommands.MergeTags, ActionMergeTag, CanMergeTag),
                        new CommandBinding(LocalCommands.RemoveEmptyTags, ActionRemoveEmptyTag, CanRemoveEmptyTag),
                        new CommandBinding(LocalCommands.RemoveDuplicateTags, ActionRemoveDuplicateTag, CanRemoveDuplicateTag),

                        new CommandBinding(LocalCommands.CopyLocationToQuickLinks, ActionCopyLocationToQuickLinks, CanCopyLocationToQuickLinks),
                        new CommandBinding(LocalCommands.MoveLocationToQuickLinks, ActionMoveLocationToQuickLinks, CanMoveLocationToQuickLinks),

                        new CommandBinding(LocalCommands.CopyLocationToLandingZone, ActionCopyLocationToLandingZone, CanCopyLocationToLandingZone),
                        new CommandBinding(LocalCommands.MoveLocationToLandingZone, ActionMoveLocationToLandingZone, CanMoveLocationToLandingZone),
                    };
                }

                return _routedCommandBindings;
            }
        }

        #endregion IViewModelContainer Members

        #region Methods

        #region Commands

        private void ActionSelectAll(object sender, ExecutedRoutedEventArgs e)
        {
            if (ViewModel == null)
            {
                return;
            }

            // e.Parameter is passed on unchanged, so the view-model command receives whatever the
            // command source supplied.
            ViewModel.CommandSelectAll.Execute(e.Parameter);
        }

        private void CanSelectAll(object sender, CanExecuteRoutedEventArgs e)
        {
            // With no view model the handler returns without setting CanExecute, which keeps its
            // default of false, so the command appears disabled. The other Can handlers follow the
            // same pattern.
            if (ViewModel == null)
            {
                return;
            }

            e.CanExecute = ViewModel.CommandSelectAll.CanExecute(e.Parameter);
        }

        private void ActionSelectNone(object sender, ExecutedRoutedEventArgs e)
        {
            if (ViewModel == null)
            {
                return;
            }

            ViewModel.CommandSelectNone.Execute(e.Parameter);
        }

        private void CanSelectNone(object sender, CanExecuteRoutedEventArgs e)
        {
            if (ViewModel == null)
            {
                return;
            }

            e.CanExecute = ViewModel.CommandSelectNone.CanExecute(e.Parameter);
        }

        private void ActionRenameItem(object sender, ExecutedRoutedEventArgs e)
        {
            if (ViewModel == null)
            {
                return;
            }

            ViewModel.CommandTagEdit.Execute(e.Parameter);
        }

        private void CanRenameItem(object sender, CanExecuteRoutedEventArgs e)
        {
            if (ViewModel == null)
            {
                return;
            }

            e.CanExecute = ViewModel.CommandTagEdit.CanExecute(e.Parameter);
        }

        private void ActionDeleteItem(object sender, ExecutedRoutedEventArgs e)
        {
            if (ViewModel == null)
            {
                return;
            }

            ViewModel.CommandDeleteTag.Execute(e.Parameter);
        }

        private void CanDeleteItem(object sender, CanExecuteRoutedEventArgs e)
        {
            if (ViewModel == null)
            {
                return;
            }

            e.CanExecute = ViewModel.CommandDeleteTag.CanExecute(e.Parameter);
        }

        private void ActionMergeTag(object sender, ExecutedRoutedEventArgs e)
        {
            ViewModel.CommandTagsMerge.Execute(e.Parameter);
        }

        private void CanMergeTag(object sender, CanExecuteRoutedEventArgs e)
        {
            if (ViewModel == null)
            {
                return;
            }

            e.CanExecute = ViewModel.CommandTagsMerge.CanExecute(e.Parameter);
        }

        private void ActionRemoveEmptyTag(object sender, ExecutedRoutedEventArgs e)
        {
            ViewModel.CommandTagsRemoveEmpty.Execute(e.Parameter);
        }

        private void CanRemoveEmptyTag(object sender, CanExecuteRoutedEventArgs e)
        {
            if (ViewModel == null)
            {
                return;
            }

            e.CanExecute = ViewModel.CommandTagsRemoveEmpty.CanExecute(e.Parameter);
        }

        private void ActionRemoveDuplicateTag(object sender, ExecutedRoutedEventArgs e)
        {
            ViewModel.CommandTagsRemoveDuplicate.Execute(e.Parameter);
        }

        private void CanRemoveDuplicateTag(object sender, CanExecuteRoutedEventArgs e)
        {
            if (ViewModel == null)
            {
                return;
            }

            e.CanExecute = ViewModel.CommandTagsRemoveDuplicate.CanExecute(e.Parameter);
        }

        private void ActionCopyLocationToQuickLinks(object sender, ExecutedRoutedEventArgs e)
        {
            ViewModel?.CommandCopyLocationToQuickLinks.Execute(e.Parameter);
        }

        private void CanCopyLocationToQuickLinks(object sender, CanExecuteRoutedEventArgs e)
        {
            if (ViewModel == null)
            {
                return;
            }

            e.CanExecute = ViewModel.CommandCopyLocationToQuickLinks.CanExecute(e.Parameter);
        }

        private void ActionMoveLocationToQuickLinks(object sender, ExecutedRoutedEventArgs e)
        {
            ViewModel?.CommandMoveLocationToQuickLinks.Execute(e.Parameter);
        }

        private void CanMoveLocationToQuickLinks(object sender, CanExecuteRoutedEventArgs e)
        {
            if (ViewModel == null)
            {
                return;
            }

            e.CanExecute = ViewModel.CommandMoveLocationToQuickLinks.CanExecute(e.Parameter);
        }

        private void ActionCopyLocationToLandingZone(object sender, ExecutedRoutedEventArgs e)
        {
            ViewModel?.CommandCopyLocationToLandingZone.Execute(e.Parameter);
        }

        private void CanCopyLocationToLandingZone(object sender, CanExecuteRoutedEventArgs e)
        {
            if (ViewModel == null)
            {
                return;
            }

            e.CanExecute = ViewModel.CommandCopyLocationToLandingZone.CanExecute(e.Parameter);
        }

        private void ActionMoveLocationToLandingZone(object sender, ExecutedRoutedEventArgs e)
        {
            ViewModel?.CommandMoveLocationToLandingZone.Execute(e.Parameter);
        }

        private void CanMoveLocationToLandingZone(object sender, CanExecuteRoutedEventArgs e)
        {
            if (ViewModel == null)
            {
                return;
            }

            e.CanExecute = ViewModel.CommandMoveLocationToLandingZone.CanExecute(e.Parameter);
        }

        #endregion Commands

        protected override void OnMouseDown(MouseButtonEventArgs e)
        {
            // Taking focus on a click inside the panel makes it the starting point for routed
            // command queries and key input, so the bindings above apply. The base call then runs
            // the normal mouse-down handling.
            Focus();

            base.OnMouseDown(e);
        }

        #region Helper

        private void TextBox_Loaded(object sender, RoutedEventArgs e)
        {
            TextBox tb = sender as TextBox;
            if (tb == null)
            {
                return;
            }
            // Runs when an inline edit text box loads. Focusing it and selecting all its text lets
            // typing replace the existing text at once.
            tb.Focus();
            tb.SelectAll();
        }

        private void Editable_OnPreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (ViewModel == null)
            {
                return;
            }

            // Return commits only when CanSaveEdit allows it, but the key is marked handled either
            // way, so an edit that cannot be saved stays open and the key goes no further. Escape
            // always closes the edit with false, the opposite of the Return path. All other keys
            // pass through to the text box.
            switch (e.Key)
            {
                case Key.Return:
                    if (ViewModel.CanSaveEdit())
                    {
                        ViewModel.CloseEdit(true);
                    }

                    e.Handled = true;
                    break;

                case Key.Escape:
                    ViewModel.CloseEdit(false);
                    e.Handled = true;
                    break;

                default:
                    break;
            }
        }

        private void Editable_OnLostFocus(object sender, RoutedEventArgs e)
        {
        }

        private void ListBox_PreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            ListBox lb = sender as ListBox;
            if (lb == null)
            {
                return;
            }

            // The hit test covers the whole panel at the click point. The preview event is marked
            // handled only when the topmost hit visual is itself a selected ListBoxItem, which
            // stops the ListBox from changing its selection, so right-clicking a selected item
            // keeps a multi-item selection for the context menu.
            HitTestResult hitTest = VisualTreeHelper.HitTest(this, e.GetPosition(this));

            ListBoxItem lbi = hitTest.VisualHit as ListBoxItem;

            if (lbi != null && lbi.IsSelected)
            {
                e.Handled = true;
            }

            // Focus moves to the list box even when the event was handled, so context-menu
            // commands route from it.
            lb.Focus();
        }

        private void MenuItem_OnSubmenuOpened(object sender, RoutedEventArgs e)
        {
            Fluent.MenuItem mItem = sender as Fluent.MenuItem;

            // refresh content of sub menu
            if (ViewModel != null && mItem != null && _refreshBrowsers)
            {
                var service = ZoneApplication.Current.Services.Locate<IVelriTroResourceService>();
                MenuHelper.AddMenuBrowsers(mItem, service.InstalledBrowsers, ViewModel.CommandLinkOpen);

                // Cleared after a rebuild so that later openings reuse the existing entries until
                // another refresh message arrives.
                _refreshBrowsers = false;
            }
        }

        private bool Handler_MsgRefreshBrowsers(object sender, MsgRefreshBrowsers refreshBrowsers)
        {
            // Only marks the submenu as stale for its next opening, then returns true to the
            // mediator.
            _refreshBrowsers = true;

            return true;
        }   
            #endregion Helper

        #endregion Methods
    }
}
