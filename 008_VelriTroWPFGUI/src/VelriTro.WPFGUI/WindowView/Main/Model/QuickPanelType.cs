/*
 * Quick panel kinds; the values follow declaration order, so QuickAdd is 0.
 */
namespace VelriTro.WPFGUI.WindowView.Main.Model
	{
	public enum QuickPanelType {QuickAdd, QuickAddText, None}
	}
