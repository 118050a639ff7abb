using System.Windows.Controls;
using VelriTro.WPFGUI.WindowView.Main.PanelLink;

namespace VelriTro.WPFGUI.WindowView.Options.Pages
{
    /// <summary>
    /// Interaction logic for OptionPageDocument.xaml
    /// </summary>
    public partial class OptionPageDocument : UserControl
    {
        public OptionPageDocument()
        {
            InitializeComponent();
        }


        public LinkViewModel ViewModel => (LinkViewModel)DataContext;
    }
}
