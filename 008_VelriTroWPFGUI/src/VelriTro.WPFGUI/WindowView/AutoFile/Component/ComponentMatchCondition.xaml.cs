/*
 * Code-behind of a user control that only loads its XAML layout.
 */
using System.Windows.Controls;

namespace VelriTro.WPFGUI.WindowView.AutoFile.Component
{
	public partial class ComponentMatchCondition : UserControl
	{
		public ComponentMatchCondition()
		{
			InitializeComponent();
		}
	}
}
