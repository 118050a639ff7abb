/*
 * Empty panel shown when no config applies, or when the mapper has no match for it.
 */
namespace VelriTro.WPFGUI.WindowView.EditFolder.ActivePanel;

using WelmeLio.Core.Common;

using VelriTro.WPFGUI.WindowView.EditFolder.Interface;

public class PanelActiveNoneModel : NotificationObject, IActivePanel
{
}
