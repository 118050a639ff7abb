/*
 * A refreshable link panel that reports its size mode and its panel kind.
 */
using VelriTro.WPFGUI.Interfaces;
using VelriTro.WPFGUI.WindowView.Main.Model;

namespace VelriTro.WPFGUI.WindowView.Main.Interface
{
	public interface ILinkPanel : IRefreshableLinks
	{
		bool IsLarge { get; }
		LinkPanelType PanelType { get; }
		}
}
