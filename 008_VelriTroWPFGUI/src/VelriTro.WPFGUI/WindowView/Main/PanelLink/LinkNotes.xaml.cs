/*
 * Loads the control's XAML layout; it has no other code.
 */
using System.Windows.Controls;

namespace VelriTro.WPFGUI.WindowView.Main.PanelLink
{
	public partial class LinkNotes : UserControl
	{
		public LinkNotes()
		{
			InitializeComponent();
		}
	}
}
