using System.Windows;
using System.Windows.Controls;
using VelriTro.WPFGUI.WindowView.Main.PanelLink;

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

        public LinkViewModel ViewModel
        {
            get { return (LinkViewModel)DataContext; }
        }
    }
}
