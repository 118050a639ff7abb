/*
 * Code-behind for the background-check panel, exposing its DataContext as the panel view model.
 */
using System.Windows;
using System.Windows.Controls;
using VelriTro.WPFGUI.WindowView.Options.ViewModelShared;

namespace VelriTro.WPFGUI.WindowView.Options.Shared
{
    /// <summary>
    /// Interaction logic for PanelBackgroundCheck.xaml
    /// </summary>
    public partial class PanelBackgroundCheck : UserControl
    {
        public PanelBackgroundCheck()
        {
            InitializeComponent();
        }

        public PanelBackgroundChecksModel ViewModel
        {
            // Throws InvalidCastException if DataContext holds another type; a null DataContext
            // gives null.
            get { return (PanelBackgroundChecksModel)DataContext; }
        }
    }
}
