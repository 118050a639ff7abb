/*
 * Code-behind of a user control that only loads its XAML layout.
 */
using System.Windows.Controls;

namespace VelriTro.WPFGUI.WindowView.Main.PanelLink
{
	public partial class Link : UserControl
	{
		public Link()
		{
			InitializeComponent();
		}
	}
}
