/*
 * Forwards the folder panel's routed commands, inline-rename keys, drag-and-drop and browser
 * submenu to a LinkSourceViewModelFolders held in DataContext. A lazily built binding table, added
 * in the constructor, pairs each LocalCommands entry with an execute/can-execute handler pair that
 * passes e.Parameter to the view-model command of the same purpose. The constructor also
 * subscribes to MsgRefreshBrowsers through the application mediator. That handler only sets
 * _refreshBrowsers, and the submenu handler rebuilds the browser list only while the flag is set,
 * then clears it. Drag-over and drop both ask DragListBox.DropEffects about the folder under the
 * pointer, and a permitted drop hands the data to the view model.
 */
#region

using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using WelmeLio.Core.Architecture.ZoneManager;
using WelmeLio.Core.MVVM.ViewModel;
using WelmeLio.Core.MVVM.Interface.DragDrop;
using WelmeLio.Core.WPFGUI.Behavior.DragDrop.Specialized;
using WelmeLio.Core.WPFGUI.AttachedProperties.Interfaces;
using VelriTro.WPFGUI.Commands;
using VelriTro.WPFGUI.Contract;
using VelriTro.WPFGUI.Messages;
using VelriTro.WPFGUI.WindowView.Main.Helper;

#endregion

namespace VelriTro.WPFGUI.WindowView.Main.PanelMain;

/// <summary>
/// Interaction logic for LinkSourcePanelFolders.xaml
/// </summary>
public partial class LinkSourcePanelFolders : UserControl, IViewModelContainer
{
    /// <summary>
    /// Starts true so the first opening of the browser submenu fills it. The submenu handler clears
    /// it after filling, and MsgRefreshBrowsers sets it again.
    /// </summary>
    private bool _refreshBrowsers = true;

    /// <summary>
    /// Cache for RoutedCommandBindings, built on first read.
    /// </summary>
    private CommandBindingCollection _routedCommandBindings;

    public LinkSourcePanelFolders()
    {
        InitializeComponent();

        // Reading the property builds the bindings and registers them on this control, so
        // LocalCommands raised from focused elements inside the panel reach the handlers below.
        CommandBindings.AddRange(RoutedCommandBindings);
        // Subscribes this control to MsgRefreshBrowsers through the application mediator. The
        // handler only marks the browser submenu for rebuilding on its next opening.
        ZoneApplication.Current.Mediator.Register<MsgRefreshBrowsers>(
            this,
            Handler_MsgRefreshBrowsers
        );
    }

    /// <summary>
    /// The direct cast gives null for a null DataContext, which the handlers check for. A
    /// DataContext of another type throws InvalidCastException instead of yielding null.
    /// </summary>
    public LinkSourceViewModelFolders ViewModel => (LinkSourceViewModelFolders)DataContext;

    /// <summary>
    /// This uses 'as', so unlike ViewModel a DataContext of another type yields null here.
    /// </summary>
    public BaseViewModel LocalViewModel => DataContext as LinkSourceViewModelFolders;

    /// <summary>
    /// Built once on first read. Each binding pairs a LocalCommands routed command with an Action
    /// handler that executes and a Can handler that answers the enable query. EditItem is routed to
    /// the rename handlers, which drive CommandEditFolder.
    /// </summary>
    public CommandBindingCollection RoutedCommandBindings =>
        _routedCommandBindings ??= new CommandBindingCollection
        {
            new CommandBinding(
                LocalCommands.DeleteItem,
                ActionDeleteItem,
                CanDeleteItem
            ),
            new CommandBinding(
                LocalCommands.EditItem,
                ActionRenameItem,
                CanRenameItem
            ),

            new CommandBinding(
                LocalCommands.AddFolder,
                ActionAddFolder,
                CanAddFolder
            ),

            new CommandBinding(
                LocalCommands.MoveFolderToParent,
                ActionMoveFolderToParent,
                CanMoveFolderToParent
            ),

            new CommandBinding(
                LocalCommands.CopyFolderToFolder,
                ActionCopyFolderToFolder,
                CanCopyFolderToFolder
            ),

            new CommandBinding(
                LocalCommands.MoveFolderToFolder,
                ActionMoveFolderToFolder,
                CanMoveFolderToFolder
            ),


            new CommandBinding(
                LocalCommands.MergeFoldersChildren,
                ActionMergeFoldersChildren,
                CanMergeFoldersChildren
            )
            ,

            new CommandBinding(
                LocalCommands.MergeFolderIntoParent,
                ActionMergeFolderIntoParent,
                CanMergeFolderIntoParent
            ),

            new CommandBinding(
                LocalCommands.MergeFolderToFolder,
                ActionMergeFolderToFolder,
                CanMergeFolderToFolder
            ),


            new CommandBinding(
                LocalCommands.RemoveEmptyFolders,
                ActionRemoveEmptyFolders,
                CanRemoveEmptyFolders
            ),


            new CommandBinding(
                LocalCommands.RemoveDuplicateFolders,
                ActionRemoveDuplicateFolders,
                CanRemoveDuplicateFolders
            ),


            new CommandBinding(
                LocalCommands.CopyLocationToQuickLinks,
                ActionCopyLocationToQuickLinks,
                CanCopyLocationToQuickLinks
            ),

            new CommandBinding(
                LocalCommands.MoveLocationToQuickLinks,
                ActionMoveLocationToQuickLinks,
                CanMoveLocationToQuickLinks
            ),


            new CommandBinding(
                LocalCommands.CopyLocationToLandingZone,
                ActionCopyLocationToLandingZone,
                CanCopyLocationToLandingZone
            ),

            new CommandBinding(
                LocalCommands.MoveLocationToLandingZone,
                ActionMoveLocationToLandingZone,
                CanMoveLocationToLandingZone
            ),


            new CommandBinding(
                LocalCommands.FolderActiveEdit,
                ActionFolderActiveEdit,
                CanFolderActiveEdit
            ),

            new CommandBinding(
                LocalCommands.FolderActiveRemove,
                ActionFolderActiveRemove,
                CanFolderActiveRemove
            ),

            new CommandBinding(
                LocalCommands.FolderActiveRefresh,
                ActionFolderActiveRefresh,
                CanFolderActiveRefresh
            )
        };

    private void ActionDeleteItem(object sender, ExecutedRoutedEventArgs e)
    {
        // With no view model the delete is a no-op.
        if (ViewModel == null) return;
        ViewModel.CommandDeleteFolder.Execute(e.Parameter);
    }

    private void CanDeleteItem(object sender, CanExecuteRoutedEventArgs e)
    {
        // Returning early leaves e.CanExecute at its default of false, so the command shows as
        // disabled.
        if (ViewModel == null) return;
        e.CanExecute = ViewModel.CommandDeleteFolder.CanExecute(e.Parameter);
    }

    private void ActionRenameItem(object sender, ExecutedRoutedEventArgs e)
    {
        if (ViewModel == null) return;
        ViewModel.CommandEditFolder.Execute(e.Parameter);
    }

    private void CanRenameItem(object sender, CanExecuteRoutedEventArgs e)
    {
        if (ViewModel == null) return;
        e.CanExecute = ViewModel.CommandEditFolder.CanExecute(e.Parameter);
    }

    private void ActionAddFolder(object sender, ExecutedRoutedEventArgs e)
    {
        // The null-conditional call makes this a no-op without a view model, the same guard other
        // handlers write as an explicit check.
        ViewModel?.CommandAddFolder.Execute(e.Parameter);
       
    }

    private void CanAddFolder(object sender, CanExecuteRoutedEventArgs e)
    {
        if (ViewModel == null) return;
        e.CanExecute = ViewModel.CommandAddFolder.CanExecute(e.Parameter);
    }

    private void ActionMoveFolderToParent(object sender, ExecutedRoutedEventArgs e)
    {
        ViewModel?.CommandMoveFolderToParent.Execute(e.Parameter);
    }


    /// <summary>
    /// Like every Can handler in this class, this leaves CanExecute false when there is no view
    /// model.
    /// </summary>
    private void CanMoveFolderToParent(object sender, CanExecuteRoutedEventArgs e)
    {
        if (ViewModel == null) return;
        e.CanExecute = ViewModel.CommandMoveFolderToParent.CanExecute(e.Parameter);
    }

    private void ActionCopyFolderToFolder(object sender, ExecutedRoutedEventArgs e)
    {
        ViewModel?.CommandCopyFolderToFolder.Execute(e.Parameter);
    }

    private void CanCopyFolderToFolder(object sender, CanExecuteRoutedEventArgs e)
    {
        if (ViewModel == null) return;
        e.CanExecute = ViewModel.CommandCopyFolderToFolder.CanExecute(e.Parameter);
    }

    private void ActionMoveFolderToFolder(object sender, ExecutedRoutedEventArgs e)
    {
        ViewModel?.CommandMoveFolderToFolder.Execute(e.Parameter);
    }

    private void CanMoveFolderToFolder(object sender, CanExecuteRoutedEventArgs e)
    {
        if (ViewModel == null) return;
        e.CanExecute = ViewModel.CommandMoveFolderToFolder.CanExecute(e.Parameter);
    }




    /// <summary>
    /// Runs CommandMergeFoldersChildren with the routed parameter, doing nothing when DataContext
    /// is null.
    /// </summary>
    private void ActionMergeFoldersChildren(object sender, ExecutedRoutedEventArgs e)
    {
        ViewModel?.CommandMergeFoldersChildren.Execute(e.Parameter);
    }

    private void CanMergeFoldersChildren(object sender, CanExecuteRoutedEventArgs e)
    {
        if (ViewModel == null) return;
        e.CanExecute = ViewModel.CommandMergeFoldersChildren.CanExecute(e.Parameter);
    }

    private void ActionMergeFolderIntoParent(object sender, ExecutedRoutedEventArgs e)
    {
        ViewModel?.CommandMergeFolderIntoParent.Execute(e.Parameter);
    }

    private void CanMergeFolderIntoParent(object sender, CanExecuteRoutedEventArgs e)
    {
        if (ViewModel == null) return;
        e.CanExecute = ViewModel.CommandMergeFolderIntoParent.CanExecute(e.Parameter);
    }

    private void ActionMergeFolderToFolder(object sender, ExecutedRoutedEventArgs e)
    {
        ViewModel?.CommandMergeFolderToFolder.Execute(e.Parameter);
    }

    private void CanMergeFolderToFolder(object sender, CanExecuteRoutedEventArgs e)
    {
        if (ViewModel == null) return;
        e.CanExecute = ViewModel.CommandMergeFolderToFolder.CanExecute(e.Parameter);
    }

    private void ActionRemoveEmptyFolders(object sender, ExecutedRoutedEventArgs e)
    {
        ViewModel?.CommandRemoveEmptyFolders.Execute(e.Parameter);
    }

    private void CanRemoveEmptyFolders(object sender, CanExecuteRoutedEventArgs e)
    {
        if (ViewModel == null) return;
        e.CanExecute = ViewModel.CommandRemoveEmptyFolders.CanExecute(e.Parameter);
    }

    private void ActionRemoveDuplicateFolders(object sender, ExecutedRoutedEventArgs e)
    {
        ViewModel?.CommandRemoveDuplicateFolders.Execute(e.Parameter);
    }

    private void CanRemoveDuplicateFolders(object sender, CanExecuteRoutedEventArgs e)
    {
        if (ViewModel == null) return;
        e.CanExecute = ViewModel.CommandRemoveDuplicateFolders.CanExecute(e.Parameter);
    }

    /// <summary>
    /// Runs the view model's quick-links copy with the routed parameter, if a view model is
    /// present.
    /// </summary>
    private void ActionCopyLocationToQuickLinks(object sender, ExecutedRoutedEventArgs e)
    {
        ViewModel?.CommandCopyLocationToQuickLinks.Execute(e.Parameter);
           
    }

    private void CanCopyLocationToQuickLinks(object sender, CanExecuteRoutedEventArgs e)
    {
        if (ViewModel == null) return;
        e.CanExecute = ViewModel.CommandCopyLocationToQuickLinks.CanExecute(e.Parameter);
    }

    private void ActionMoveLocationToQuickLinks(object sender, ExecutedRoutedEventArgs e)
    {
        ViewModel?.CommandMoveLocationToQuickLinks.Execute(e.Parameter);
    }

    private void CanMoveLocationToQuickLinks(object sender, CanExecuteRoutedEventArgs e)
    {
        if (ViewModel == null) return;
        e.CanExecute = ViewModel.CommandMoveLocationToQuickLinks.CanExecute(e.Parameter);
    }



    /// <summary>
    /// Landing-zone copy and move follow the same forwarding pattern as the quick-links pair above.
    /// </summary>
    private void ActionCopyLocationToLandingZone(object sender, ExecutedRoutedEventArgs e)
    {
        ViewModel?.CommandCopyLocationToLandingZone.Execute(e.Parameter);
    }

    private void CanCopyLocationToLandingZone(object sender, CanExecuteRoutedEventArgs e)
    {
        if (ViewModel == null) return;
        e.CanExecute = ViewModel.CommandCopyLocationToLandingZone.CanExecute(e.Parameter);
    }

    private void ActionMoveLocationToLandingZone(object sender, ExecutedRoutedEventArgs e)
    {
        ViewModel?.CommandMoveLocationToLandingZone.Execute(e.Parameter);
    }

    private void CanMoveLocationToLandingZone(object sender, CanExecuteRoutedEventArgs e)
    {
        if (ViewModel == null) return;
        e.CanExecute = ViewModel.CommandMoveLocationToLandingZone.CanExecute(e.Parameter);
    }



    /// <summary>
    /// The active-folder handlers use explicit null checks before calling the view model's command.
    /// </summary>
    private void ActionFolderActiveEdit(object sender, ExecutedRoutedEventArgs e)
    {
        if (ViewModel == null) return;
        ViewModel.CommandFolderActiveEdit.Execute(e.Parameter);
    }

    private void CanFolderActiveEdit(object sender, CanExecuteRoutedEventArgs e)
    {
        if (ViewModel == null) return;
        e.CanExecute = ViewModel.CommandFolderActiveEdit.CanExecute(e.Parameter);
    }

    private void ActionFolderActiveRemove(object sender, ExecutedRoutedEventArgs e)
    {
        if (ViewModel == null) return;
        ViewModel.CommandFolderActiveRemove.Execute(e.Parameter);
    }

    private void CanFolderActiveRemove(object sender, CanExecuteRoutedEventArgs e)
    {
        if (ViewModel == null) return;
        e.CanExecute = ViewModel.CommandFolderActiveRemove.CanExecute(e.Parameter);
    }

    private void ActionFolderActiveRefresh(object sender, ExecutedRoutedEventArgs e)
    {
        if (ViewModel == null) return;
        ViewModel.CommandFolderActiveRefresh.Execute(e.Parameter);
    }

    private void CanFolderActiveRefresh(object sender, CanExecuteRoutedEventArgs e)
    {
        if (ViewModel == null) return;
        e.CanExecute = ViewModel.CommandFolderActiveRefresh.CanExecute(e.Parameter);
    }


    protected override void OnMouseDown(MouseButtonEventArgs e)
    {
        // The click gives the panel focus before base handling, so keyboard-routed commands start
        // here.
        Focus();
        base.OnMouseDown(e);
    }

    /// <summary>
    ///     Focuses the inline editor and selects its text when it is loaded
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void TextBox_Loaded(object sender, RoutedEventArgs e)
    {
        // Only TextBox senders are handled. The loaded editor gets keyboard focus and its whole
        // text selected, so typing replaces the current name at once.
        if (sender is TextBox textBox)
        {
            textBox.Focus();
            textBox.SelectAll();
        }
    }

    /// <summary>
    ///     Handles keyboard shortcuts while a folder is in edit mode.
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void Editable_OnPreviewKeyDown(object sender, KeyEventArgs e)
    {
        if (ViewModel == null) return;
        switch (e.Key)
        {
            // Enter closes the editor and saves only when CanSaveEdit allows it. Otherwise the
            // editor stays open with its text.
            case Key.Enter:
                // Save the editor value
                if (ViewModel.CanSaveEdit())
                    // Close the editor
                    ViewModel.CloseEdit(true);

                // The key is marked handled in both outcomes, so the Enter press goes no further
                // even when the edit can't be saved.
                e.Handled = true;

                break;
            case Key.Escape:
                // Close without saving
                ViewModel.CloseEdit(false);
                e.Handled = true;
                break;
        }
    }


    private void Folders_PreviewMouseDown(object sender, MouseButtonEventArgs e)
    {
        // Clicking the folder tree gives it focus, so keyboard-routed LocalCommands start from the
        // tree.
        if (sender is TreeView treeView)
            treeView.Focus();
    }

    /// <summary>Links, URLs and files dropped on a folder: the model takes them for the folder under the pointer.</summary>
    private void Folders_DragOver(object sender, DragEventArgs e)
    {
        // The effect comes from DragListBox.DropEffects for the folder under the pointer. The
        // event is marked handled only when a drop is allowed, so refused drags keep routing.
        e.Effects = DragListBox.DropEffects(ViewModel, FolderUnder(e), e);
        e.Handled = e.Effects != DragDropEffects.None;
    }

    private void Folders_Drop(object sender, DragEventArgs e)
    {
        // The effect is worked out again at drop time rather than reused from the last DragOver.
        // The data reaches the view model only when the effect is not None.
        e.Effects = DragListBox.DropEffects(ViewModel, FolderUnder(e), e);
        if (e.Effects != DragDropEffects.None)
        {
            ViewModel.DropData(e.Data, FolderUnder(e));
            e.Handled = true;
        }
    }

    /// <summary>
    /// Takes the DataContext of the element the pointer hit, so a text element inside a folder's
    /// item template yields that folder's data object. Returns null when the source is not a
    /// FrameworkElement or its DataContext does not implement IDropableElement.
    /// </summary>
    private static IDropableElement FolderUnder(DragEventArgs e) => (e.OriginalSource as FrameworkElement)?.DataContext as IDropableElement;

    private void Views_PreviewMouseDown(object sender, MouseButtonEventArgs e)
    {
        // Gives the views tree focus on click, like the folder tree above.
        if (sender is TreeView treeView)
            treeView.Focus();
    }

    /// <summary>
    ///     Populates the submenu with the installed browsers
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void MenuItem_OnSubmenuOpened(object sender, RoutedEventArgs e)
    {
        // Leaves early when there is no view model, the sender is not a Fluent.MenuItem, or the
        // browser list has not been marked stale since the last fill.
        if (ViewModel == null || sender is not Fluent.MenuItem menuItem ||
            !_refreshBrowsers) return;

        // The resource service is located at each rebuild, so the installed-browser list is read
        // fresh when a refresh is due.
        IVelriTroResourceService resourceService =
            ZoneApplication.Current.Services.Locate<IVelriTroResourceService>();
        // Hands the menu item, the installed browsers and CommandLinkOpen to MenuHelper to
        // populate the submenu.
        MenuHelper.AddMenuBrowsers(
            menuItem,
            resourceService.InstalledBrowsers,
            ViewModel.CommandLinkOpen
        );
        // Clearing the flag skips the rebuild on later openings until another MsgRefreshBrowsers
        // arrives. The flag is reached only after the fill call returns without throwing.
        _refreshBrowsers = false;
    }

    private bool Handler_MsgRefreshBrowsers(object sender, MsgRefreshBrowsers refreshBrowsers)
    {
        // Only marks the list stale. The actual rebuild waits for the next submenu opening.
        _refreshBrowsers = true;
        return true;
    }
}
