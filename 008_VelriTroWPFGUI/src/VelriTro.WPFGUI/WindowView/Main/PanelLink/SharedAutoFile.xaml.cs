/*
 * Code-behind of this user control, which only loads its XAML-defined layout.
 */
using System.Windows.Controls;

namespace VelriTro.WPFGUI.WindowView.Main.PanelLink
{
	public partial class SharedAutoFile : UserControl
	{
		public SharedAutoFile()
		{
			InitializeComponent();
		}
	}
}
