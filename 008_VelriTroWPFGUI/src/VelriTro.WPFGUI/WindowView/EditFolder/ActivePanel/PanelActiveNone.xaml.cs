/*
 * Code-behind for the panel shown when no item is active. After InitializeComponent it adds its
 * routed command binding collection to the control's CommandBindings. It also exposes the
 * DataContext both as the typed PanelActiveNoneModel and as a BaseViewModel for
 * IViewModelContainer.
 */
using WelmeLio.Core.MVVM.ViewModel;
using WelmeLio.Core.WPFGUI.AttachedProperties.Interfaces;
using System.Windows.Controls;
using System.Windows.Input;

namespace VelriTro.WPFGUI.WindowView.EditFolder.ActivePanel
{
	/// <summary>
	/// PanelActiveNone.xaml
	/// </summary>
	public partial class PanelActiveNone : UserControl, IViewModelContainer
	{
        private CommandBindingCollection _routedCommandBindings = null;

        public PanelActiveNone()
		{
			InitializeComponent();

			this.CommandBindings.AddRange(RoutedCommandBindings);
		}

        /// <summary>
        /// Throws an invalid cast if the DataContext is not a PanelActiveNoneModel. LocalViewModel
        /// gives null in that case.
        /// </summary>
        public PanelActiveNoneModel ViewModel { get { return (PanelActiveNoneModel)this.DataContext; } }

        public BaseViewModel LocalViewModel { get { return this.DataContext as BaseViewModel; } }

        /// <summary>
        /// Created on its first read and reused afterwards, so every caller gets the same instance.
        /// </summary>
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
