/*
 * Code-behind for the quick-add link panel. It forwards Return in its text box to the view model's
 * add-links command, takes focus on mouse down, and focuses and selects the text box whenever the
 * box's visibility changes. The view model is read from DataContext on each use, and the control's
 * own command binding collection is merged into CommandBindings at construction.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using WelmeLio.Core.MVVM.ViewModel;
using WelmeLio.Core.WPFGUI.AttachedProperties.Interfaces;
using VelriTro.WPFGUI.WindowView.Main.PanelMain;
using VelriTro.WPFGUI.WindowView.Shared;

namespace VelriTro.WPFGUI.WindowView.Main.PanelPopup
{
	/// <summary>
	/// Interaction logic for PanelQuickAdd.xaml
	/// </summary>
	public partial class PanelQuickAdd : UserControl, IViewModelContainer
	{
		#region Constructor(s)

		public PanelQuickAdd()
		{
			InitializeComponent();
			// AddRange copies the bindings present now, and the lazily created collection is still
			// empty here, so bindings added to RoutedCommandBindings later are not in
			// CommandBindings.
			CommandBindings.AddRange(RoutedCommandBindings);
		}

		#endregion

		#region Common Properties

		public PanelQuickAddModel ViewModel
		{
			get
			{
				// This is a direct cast, so a DataContext of another type throws; a null
				// DataContext yields null, which the key handler checks.
				return (PanelQuickAddModel)DataContext;
			}
		}

		#endregion

		#region Interface Data Context

		public BaseViewModel LocalViewModel
		{
			get
			{
				// This is a soft cast for the IViewModelContainer contract, so a DataContext of
				// another type gives null instead of throwing.
				return DataContext as PanelQuickAddModel;
			}
		}

		#endregion
	
		#region CommandBindings

		private CommandBindingCollection _routedCommandBindings;

		public CommandBindingCollection RoutedCommandBindings
		{
			get
			{
				if (_routedCommandBindings == null)
				{
					_routedCommandBindings = new CommandBindingCollection();
				}
				return _routedCommandBindings;
			}
		}

		#endregion

		protected override void OnMouseDown(MouseButtonEventArgs e)
		{
			Focus();

			base.OnMouseDown(e);
		}

		#region Transfer textbox events to command

		private void TextBox_OnPreviewKeyDown(object sender, KeyEventArgs e)
		{
			if (ViewModel == null)
			{
				return;
			}

			switch (e.Key)
			{
				// Return is marked handled even when the command cannot execute, so the key press
				// stops here either way.
				case Key.Return:
					if (ViewModel.CommandAddTextLinks.CanExecute(null))
					{
						ViewModel.CommandAddTextLinks.Execute(null);
					}
					e.Handled = true;
					break;
			}
		}
		
		#endregion

		private void TextBox_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			var textBox = sender as TextBox;
			if (textBox != null)
			{
				// This runs on both show and hide; selecting all the text lets a newly typed or
				// pasted URL replace the old one.
				textBox.Focus();
				textBox.SelectAll();
			}
		}
	}
}
