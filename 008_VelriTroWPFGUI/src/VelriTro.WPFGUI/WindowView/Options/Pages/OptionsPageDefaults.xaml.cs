/*
 * Code-behind for the defaults options page user control.
 */
using System.Windows.Controls;

namespace VelriTro.WPFGUI.WindowView.Options.Pages
{
    /// <summary>
    /// Interaction logic for OptionPageDefaults.xaml
    /// </summary>
    public partial class OptionPageDefaults : UserControl
    {
        public OptionPageDefaults()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The direct cast returns null when DataContext is unset and throws InvalidCastException
        /// for any other type.
        /// </summary>
        public OptionPageDefaultsModel ViewModel => (OptionPageDefaultsModel)DataContext;
    }
}
