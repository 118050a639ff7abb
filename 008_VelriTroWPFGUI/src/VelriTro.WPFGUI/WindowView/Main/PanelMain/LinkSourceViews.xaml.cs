using System.Windows.Controls;

namespace VelriTro.WPFGUI.WindowView.Main.PanelMain
{
    /// <summary>
    /// The views page of the source panel (LinkSourceViewModelViews): the open views of the document's links.
    /// </summary>
    public partial class LinkSourceViews : UserControl
    {
        public LinkSourceViews()
        {
            InitializeComponent();
        }
    }
}
