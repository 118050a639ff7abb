/*
 * Code-behind for a modal password dialog. The routed Close command carries a string parameter
 * such as "Save", which is passed to the view model, and the view model's answer becomes
 * DialogResult. The window closes only when that answer is non-null, so a failed save keeps it
 * open for another try. Handlers attached in the constructor are detached on Closed.
 */
using WelmeLio.Core.WPFGUI.Visuals.Interop;
using WelmeLio.Core.WPFGUI.Visuals.Theme.WindowStyle;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace VelriTro.WPFGUI.WindowView.EnterPassword {
	/// <summary>
	/// Interaction logic for WindowEnterPassword.xaml
	/// </summary>
	public partial class WindowEnterPassword : ThemeWindow {
		private CommandBindingCollection _routedCommandBindings;

		public WindowEnterPassword()
		{
			InitializeComponent();

			Loaded += WindowEnterPassword_Loaded;
			// attach - track closing
			Closing += WindowView_Closing;
			// attach - track closed
			Closed += WindowView_Closed;

			// Registers the lazily built bindings so that ApplicationCommands.Close raised inside
			// the window reaches ActionClose and CanClose.
			CommandBindings.AddRange(RoutedCommandBindings);

			return;
		}

		protected override void OnSourceInitialized(System.EventArgs e)
		{
			if (Owner != null)
			{
				Icon = Owner.Icon;
			}

			// OnSourceInitialized runs after the window handle exists, so the title-bar change can
			// take effect here.
			IconHelper.HideMinimizeAndMaximizeBoxes(this);

			base.OnSourceInitialized(e);
			return;
		}

		public WindowEnterPasswordModel ViewModel
		{
			// Throws InvalidCastException if DataContext holds another type, and returns null when
			// DataContext is unset.
			get { return (WindowEnterPasswordModel)DataContext; }
		}

		public CommandBindingCollection RoutedCommandBindings
		{
			get
			{
				if (_routedCommandBindings == null)
				{
					_routedCommandBindings = new CommandBindingCollection()
					{
						new CommandBinding(ApplicationCommands.Close, ActionClose, CanClose),
					};
				}
				return _routedCommandBindings;
			}
		}
		private void ActionClose(object sender, ExecutedRoutedEventArgs e)
		{
			// this ensures process of close down
			// flows in a particular sequence

			DialogResult = ViewModel.CompleteOperation(e.Parameter as string);
			// A null result from CompleteOperation means the save failed, so the window stays open
			// and shows the warning.
			if (DialogResult != null)
			{
				Close();
			}
			return;
		}

		private void CanClose(object sender, CanExecuteRoutedEventArgs e)
		{
			// With no view model, CanExecute keeps its default of false, so the command stays
			// disabled.
			if (ViewModel == null) { return; }
			e.CanExecute = ViewModel.CanCompleteOperation(e.Parameter as string);
			return;
		}

		#region View Event Handlers

		private void WindowEnterPassword_Loaded(object sender, RoutedEventArgs e)
		{
			// Moves keyboard focus to the first focusable element so typing can start at once.
			this.MoveFocus(new TraversalRequest(FocusNavigationDirection.First));
			return;
		}

		private void WindowView_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			return;
		}

		private void WindowView_Closed(object sender, EventArgs e)
		{
			// detach - track loaded
			Loaded -= WindowEnterPassword_Loaded;
			// detach - track closing
			Closing -= WindowView_Closing;
			// detach - track closed
			Closed -= WindowView_Closed;
			return;
		}

		#endregion

	}
}
