/*
 * Code-behind for a WPF user control that builds its XAML content and exposes its data context as
 * the CSV editor model.
 */
using System.Windows.Controls;
using VelriTro.WPFGUI.WindowView.ImportText.ConfigEditor.Model;

namespace VelriTro.WPFGUI.WindowView.ImportText.ConfigEditor
{
    /// <summary>
    /// Interaction logic for ConfigEditorCSVControl.xaml
    /// </summary>
    public partial class ConfigEditorCSVControl : UserControl
    {
        public ConfigEditorCSVControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// A direct cast, so a DataContext of another type throws InvalidCastException, and a null
        /// DataContext yields null.
        /// </summary>
        public ConfigEditorCSVModel ViewModel => (ConfigEditorCSVModel)DataContext;
    }
}
