/*
 * Code-behind for the free-text quick-add panel. It reads its PanelQuickAddTextModel from
 * DataContext on each use, merges its own command binding collection into CommandBindings at
 * construction, and requests focus on mouse down.
 */
using System.Windows.Controls;
using System.Windows.Input;
using VelriTro.WPFGUI.WindowView.Main.PanelMain;
using VelriTro.WPFGUI.WindowView.Shared;

namespace VelriTro.WPFGUI.WindowView.Main.PanelPopup
{
	/// <summary>
	/// Interaction logic for PanelQuickAddText.xaml
	/// </summary>
	public partial class PanelQuickAddText : UserControl
	{
		#region Constructor(s)

		public PanelQuickAddText()
		{
			InitializeComponent();
			// AddRange copies the bindings present now, and the collection is still empty at this
			// point.
			CommandBindings.AddRange(RoutedCommandBindings);
		}

		#endregion

		#region Common Properties

		public PanelQuickAddTextModel ViewModel
		{
			get
			{
				// This is a direct cast, so a DataContext of another type throws.
				return (PanelQuickAddTextModel)DataContext;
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
	}
}
