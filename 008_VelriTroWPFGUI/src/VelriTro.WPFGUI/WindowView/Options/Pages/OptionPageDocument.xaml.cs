/*
 * Code-behind for the document options page user control.
 */
using System.Windows.Controls;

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


        /// <summary>
        /// The direct cast returns null when DataContext is unset and throws InvalidCastException
        /// for any other type.
        /// </summary>
        public OptionPageDocumentModel ViewModel => (OptionPageDocumentModel)DataContext;
    }
}
