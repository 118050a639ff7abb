using System.Windows.Controls.Primitives;

namespace VelriTro.WPFGUI.WindowView.Main.Control
{
    /// <summary>The pop-up of the main window's status row listing the background tasks and their messages.</summary>
    public partial class Popup_BackgroundActivity : Popup
    {
        public Popup_BackgroundActivity()
        {
            InitializeComponent();
        }
    }
}
