/*
 * Code-behind for an options page control; its constructor only loads the markup.
 */
using System.Windows.Controls;

namespace VelriTro.WPFGUI.WindowView.Options.Pages
{
    public partial class OptionPageNetwork : UserControl
    {
        public OptionPageNetwork()
        {
            InitializeComponent();
        }
    }
}
