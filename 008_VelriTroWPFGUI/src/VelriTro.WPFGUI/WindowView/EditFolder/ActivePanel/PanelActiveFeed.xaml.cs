/*
 * Code-behind for the active-feed panel. It exposes the DataContext as its typed model and, for
 * IViewModelContainer, as a BaseViewModel. During construction it adds a lazily created routed
 * command binding collection to the control's CommandBindings.
 */
using WelmeLio.Core.MVVM.ViewModel;
using WelmeLio.Core.WPFGUI.AttachedProperties.Interfaces;
using System.Windows.Controls;
using System.Windows.Input;

namespace VelriTro.WPFGUI.WindowView.EditFolder.ActivePanel
{
	/// <summary>
	/// Interaction logic for PanelActiveFeed.xaml
	/// </summary>
	public partial class PanelActiveFeed : UserControl, IViewModelContainer
	{
		private CommandBindingCollection _routedCommandBindings = null;

		public PanelActiveFeed()
		{
			InitializeComponent();

			CommandBindings.AddRange(RoutedCommandBindings);
		}

		/// <summary>
		/// The direct cast throws if DataContext holds another type. LocalViewModel uses "as" and
		/// returns null instead.
		/// </summary>
		public PanelActiveFeedModel ViewModel { get { return (PanelActiveFeedModel)DataContext; } }

		public BaseViewModel LocalViewModel { get { return DataContext as BaseViewModel; } }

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
	}
}
