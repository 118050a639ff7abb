/*
 * Code-behind for the general options page user control.
 */
using System.Windows.Controls;

namespace VelriTro.WPFGUI.WindowView.Options.Pages
{
    /// <summary>
    /// Interaction logic for OptionPageGeneral.xaml
    /// </summary>
    public partial class OptionPageGeneral : UserControl
    {
        public OptionPageGeneral()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The direct cast returns null when DataContext is unset and throws InvalidCastException
        /// for any other type.
        /// </summary>
        public OptionPageGeneralModel ViewModel => (OptionPageGeneralModel)DataContext;
    }
}
