/*
 * Code-behind for a user control whose DataContext is expected to be a ConfigEditorCSVModel;
 * ViewModel casts to it, so any other DataContext type throws.
 */
namespace VelriTro.WPFGUI.WindowView.ImportText.ConfigEditor.ConfigEditorRead
{
    public partial class ConfigEditorCSVReadControl : System.Windows.Controls.UserControl
    {
        #region Initialisation

        public ConfigEditorCSVReadControl() => InitializeComponent();

        #endregion Initialisation

        #region Properties

        public Model.ConfigEditorCSVModel ViewModel => (Model.ConfigEditorCSVModel)DataContext;

        #endregion Properties
    }
}
