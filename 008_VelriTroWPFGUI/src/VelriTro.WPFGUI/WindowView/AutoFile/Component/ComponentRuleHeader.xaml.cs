/*
 * Code-behind of a user control that only loads its XAML-defined layout.
 */
using System.Windows.Controls;

namespace VelriTro.WPFGUI.WindowView.AutoFile.Component
{
	public partial class ComponentRuleHeader : UserControl
	{
		public ComponentRuleHeader()
		{
			InitializeComponent();
		}
	}
}
