/*
 * Code-behind for a WPF list of shared links whose DataContext is a SharedLinkListModel. The
 * constructor binds each routed command (cut, copy, paste, select all or none, edit, delete, add
 * or move to a folder), and each binding hands off to the matching view-model command. The mouse
 * handlers move keyboard focus here so those routed commands reach these bindings, and they stop a
 * right-click on a selected item from changing the selection. Selection changes are copied into
 * the link items because the list is virtualised. The browser submenu is filled the first time it
 * opens and refilled only after a MsgRefreshBrowsers message from the mediator marks it stale.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using Fluent;
using WelmeLio.ApplicationCore.WPF.Commands;
using WelmeLio.Core.Architecture.ZoneManager;
using WelmeLio.Core.MVVM.ViewModel;
using WelmeLio.Core.WPFGUI.AttachedProperties.Interfaces;
using WelmeLio.Core.WPFGUI.Behavior.DragDrop.Specialized;
using VelriTro.Storage.Contract.Model.Composite;
using VelriTro.WPFGUI.Commands;
using VelriTro.WPFGUI.Contract;
using VelriTro.WPFGUI.Messages;
using VelriTro.WPFGUI.WindowView.Main.Helper;
using VelriTro.WPFGUI.WindowView.Main.Model;
using VelriTro.WPFGUI.WindowView.Main.PanelMain.LinkListView;
using VelriTro.WPFGUI.WindowView.Main.PanelLink.Shared;

namespace VelriTro.WPFGUI.WindowView.Main.PanelLink
{
	/// <summary>
	/// Interaction logic for SharedQLLinkList.xaml
	/// </summary>
	public partial class SharedQLLinkList : UserControl, IViewModelContainer
	{
		/// <summary>
		/// A direct cast, so it throws InvalidCastException if DataContext holds another type and
		/// returns null when DataContext is null.
		/// </summary>
		public SharedLinkListModel ViewModel
		{
			get { return ((SharedLinkListModel)DataContext); }
		}

		/// <summary>
		/// Returns the same object as ViewModel, but through 'as', so it yields null instead of
		/// throwing when DataContext holds another type.
		/// </summary>
		public BaseViewModel LocalViewModel
		{
			get { return (DataContext as SharedLinkListModel); }
		}

		private CommandBindingCollection _routedCommandBindings;

		/// <summary>
		/// Built on first access and then reused, so every read returns the same collection; each
		/// binding pairs a routed command with handlers that pass to a view-model command.
		/// </summary>
		public CommandBindingCollection RoutedCommandBindings
		{
			get
			{
				if (_routedCommandBindings == null)
				{
					_routedCommandBindings = new CommandBindingCollection
					    {
					        new CommandBinding(ApplicationCommands.Cut, ActionCut, CanCut),
					        new CommandBinding(ApplicationCommands.Copy, ActionCopy, CanCopy),
					        new CommandBinding(ApplicationCommands.Paste, ActionPaste, CanPaste),
					        new CommandBinding(CoreCommands.SelectAll, ActionSelectAll, CanSelectAll),
					        new CommandBinding(CoreCommands.SelectNone, ActionSelectNone, CanSelectNone),
					        new CommandBinding(LocalCommands.EditItem, ActionEditItem, CanEditItem),
					        new CommandBinding(LocalCommands.DeleteItem, ActionDeleteLinks, CanDeleteLinks),
					        new CommandBinding(LocalCommands.AddLinksToFolder, ActionAddLinksToFolder, CanAddLinksToFolder),
					        new CommandBinding(LocalCommands.MoveLinksToFolder, ActionMoveLinksToFolder, CanMoveLinksToFolder)
					    };
				}
				return (_routedCommandBindings);
			}
		}

		/// <summary>
		/// Starts true so the first opening of the browser submenu fills it; the submenu handler
		/// clears it and Handler_MsgRefreshBrowsers sets it again.
		/// </summary>
		private bool _refreshBrowsers = true;

		public SharedQLLinkList()
		{
			InitializeComponent();

			// The bindings take effect only once they are in CommandBindings, where commands
			// routed through this element find them.
			CommandBindings.AddRange(RoutedCommandBindings);
			// Registers this control with the application mediator so that a MsgRefreshBrowsers
			// message marks the browser list stale.
			ZoneApplication.Current.Mediator.Register<MsgRefreshBrowsers>(this, Handler_MsgRefreshBrowsers);
		}

		#region Routed Commands

		/// <summary>
		/// Each Action handler passes e.Parameter on unchanged; the Can handlers leave CanExecute
		/// at its default of false when there is no view model, which disables the command.
		/// </summary>
		private void ActionCut(object sender, ExecutedRoutedEventArgs e)
		{
			ViewModel.CommandCut.Execute(e.Parameter);
		}

		private void CanCut(object sender, CanExecuteRoutedEventArgs e)
		{
			if (ViewModel == null)
				return;
			e.CanExecute = ViewModel.CommandCut.CanExecute(e.Parameter);
		}

		private void ActionCopy(object sender, ExecutedRoutedEventArgs e)
		{
			ViewModel.CommandCopy.Execute(e.Parameter);
		}

		private void CanCopy(object sender, CanExecuteRoutedEventArgs e)
		{
			if (ViewModel == null)
				return;
			e.CanExecute = ViewModel.CommandCopy.CanExecute(e.Parameter);
		}

		private void ActionPaste(object sender, ExecutedRoutedEventArgs e)
		{
			ViewModel.CommandPaste.Execute(e.Parameter);
		}

		private void CanPaste(object sender, CanExecuteRoutedEventArgs e)
		{
			if (ViewModel == null)
				return;
			e.CanExecute = ViewModel.CommandPaste.CanExecute(e.Parameter);
		}

		private void ActionSelectAll(object sender, ExecutedRoutedEventArgs e)
		{
			if (ViewModel == null)
				return;
			ViewModel.CommandSelectAll.Execute(e.Parameter);
		}

		private void CanSelectAll(object sender, CanExecuteRoutedEventArgs e)
		{
			if (ViewModel == null)
				return;
			e.CanExecute = ViewModel.CommandSelectAll.CanExecute(e.Parameter);
		}

		private void ActionSelectNone(object sender, ExecutedRoutedEventArgs e)
		{
			if (ViewModel == null)
				return;
			ViewModel.CommandSelectNone.Execute(e.Parameter);
		}

		private void CanSelectNone(object sender, CanExecuteRoutedEventArgs e)
		{
			if (ViewModel == null)
				return;
			e.CanExecute = ViewModel.CommandSelectNone.CanExecute(e.Parameter);
		}

		private void ActionEditItem(object sender, ExecutedRoutedEventArgs e)
		{
			if (ViewModel == null)
				return;
			ViewModel.CommandEditItem.Execute(e.Parameter);
		}

		private void CanEditItem(object sender, CanExecuteRoutedEventArgs e)
		{
			if (ViewModel == null)
				return;
			e.CanExecute = ViewModel.CommandEditItem.CanExecute(e.Parameter);
		}

		private void ActionDeleteLinks(object sender, ExecutedRoutedEventArgs e)
		{
			if (ViewModel == null)
				return;
			ViewModel.CommandDeleteItem.Execute(e.Parameter);
		}

		private void CanDeleteLinks(object sender, CanExecuteRoutedEventArgs e)
		{
			if (ViewModel == null)
				return;
			e.CanExecute = ViewModel.CommandDeleteItem.CanExecute(e.Parameter);
		}

		/// <summary>
		/// AddLinksToFolder and MoveLinksToFolder map to the view model's CommandAddToLocation and
		/// CommandMoveToLocation.
		/// </summary>
		private void ActionAddLinksToFolder(object sender, ExecutedRoutedEventArgs e)
		{
			if (ViewModel == null)
				return;
			ViewModel.CommandAddToLocation.Execute(e.Parameter);
		}

		private void CanAddLinksToFolder(object sender, CanExecuteRoutedEventArgs e)
		{
			if (ViewModel == null)
				return;
			e.CanExecute = ViewModel.CommandAddToLocation.CanExecute(e.Parameter);
		}

		private void ActionMoveLinksToFolder(object sender, ExecutedRoutedEventArgs e)
		{
			if (ViewModel == null)
				return;
			ViewModel.CommandMoveToLocation.Execute(e.Parameter);
		}

		private void CanMoveLinksToFolder(object sender, CanExecuteRoutedEventArgs e)
		{
			if (ViewModel == null)
				return;
			e.CanExecute = ViewModel.CommandMoveToLocation.CanExecute(e.Parameter);
		}

		#endregion

		/// <summary>
		/// Handles the keyboard focus setting.
		/// </summary>
		/// <param name="e">Event data.</param>
		protected override void OnMouseDown(MouseButtonEventArgs e)
		{
			// Any mouse press takes focus here, so keyboard-invoked commands such as Ctrl+C start
			// routing from this control and reach the bindings added in the constructor.
			Focus();
			base.OnMouseDown(e);
		}

		/// <summary>
		/// Handle the mouse pre button down event.
		/// </summary>
		private void ListBox_PreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e)
		{
			var listBox = sender as ListBox;
			if (listBox != null)
			{
				// Hit-tests at the pointer and walks up the visual tree to the ListBoxItem under
				// it; a click on empty space leaves listBoxItem null and the selection changes as
				// usual.
				var hitTestResult = VisualTreeHelper.HitTest(this, e.GetPosition(this));
				DependencyObject visualHit = (hitTestResult != null) ? hitTestResult.VisualHit : null;
				while ((visualHit != null) && !(visualHit is ListBoxItem))
					visualHit = VisualTreeHelper.GetParent(visualHit);
				var listBoxItem = visualHit as ListBoxItem;
				// When right clicking on an item that is already selected we don't want to change the selection.
				// Setting the event to handled prevents the right mouse click down event from proceeding and so
				// does not do the selection change.
				if ((listBoxItem != null) && (listBoxItem.IsSelected))
					e.Handled = true;
				// The list box takes focus even when the event is handled, so context-menu
				// commands route from it.
				listBox.Focus();
			}
		}

		/// <summary>
		/// Handles link selection changing.
		/// </summary>
		private void ListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			var listBox = sender as ListBox;
			if (listBox != null)
			{
				// even when virtualised we want to update all the selections correctly
				ViewModel.Links.UpdateVirtualisedViewItems(e.AddedItems.OfType<LinkViewIcon>(), e.RemovedItems.OfType<LinkViewIcon>());

				// When several items are removed and none added, as when the selection is cleared,
				// every item outside the current SelectedItems is also deselected; this catches
				// items the list did not report, such as ones virtualised out of view.
				if ((e.AddedItems.Count == 0) && (e.RemovedItems.Count > 1))
				{
					ViewModel.Links.UpdateViewItemsNotIn(listBox.SelectedItems.OfType<LinkViewIcon>(), false);
				}
			}
		}

		/// <summary>
		/// Updates the list of installed browsers in the dropdown.
		/// </summary>
		private void MenuItem_OnSubmenuOpened(object sender, RoutedEventArgs e)
		{
			var subMenu = sender as Fluent.MenuItem;
			if ((ViewModel != null) && (subMenu != null) && (_refreshBrowsers))
			{
				IVelriTroResourceService resourceService = ZoneApplication.Current.Services.Locate<IVelriTroResourceService>();
				// Fills the submenu from the resource service's installed browsers, with
				// CommandLinkOpen as the command.
				MenuHelper.AddMenuBrowsers(subMenu, resourceService.InstalledBrowsers, ViewModel.CommandLinkOpen);
				_refreshBrowsers = false;
			}
		}

		/// <summary>
		/// Handler for refreshing browsers.
		/// </summary>
		private bool Handler_MsgRefreshBrowsers(object sender, MsgRefreshBrowsers refreshBrowsers)
		{
			// Only marks the list stale; the submenu is rebuilt the next time it opens, not here.
			_refreshBrowsers = true;
			return (true);
		}
	}
}
