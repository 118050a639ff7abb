using System.Windows.Controls;

namespace VelriTro.WPFGUI.WindowView.Main.PanelMain
{
    /// <summary>
    /// The groups page of the source panel (LinkSourceViewModelGroups): saved searches, added, edited and deleted.
    /// </summary>
    public partial class LinkSourceGroups : UserControl
    {
        /// <summary>
        /// All behaviour comes from the XAML and its bindings; the code-behind only loads it.
        /// </summary>
        public LinkSourceGroups()
        {
            InitializeComponent();
        }
    }
}
