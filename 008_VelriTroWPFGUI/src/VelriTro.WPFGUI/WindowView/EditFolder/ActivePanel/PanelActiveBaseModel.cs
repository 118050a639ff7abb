/*
 * Base panel model that holds the active config it was built for. Feed panels reach the config
 * through ActiveConfig, and it raises change notifications for binding.
 */
namespace VelriTro.WPFGUI.WindowView.EditFolder.ActivePanel;

using WelmeLio.Core.Common;

using VelriTro.Engine.Function.LocationActiveStore.Model;
using VelriTro.WPFGUI.WindowView.EditFolder.Interface;

public class PanelActiveBaseModel : NotificationObject, IActivePanel
{
    private ActiveConfigBase _activeConfig;

    public PanelActiveBaseModel(ActiveConfigBase activeConfig)
    {
        _activeConfig = activeConfig;
    }

    public ActiveConfigBase ActiveConfig => _activeConfig;
}
