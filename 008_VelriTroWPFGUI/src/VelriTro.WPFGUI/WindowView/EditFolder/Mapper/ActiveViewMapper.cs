/*
 * Picks the panel view model for an active config. A type-to-constructor mapper is filled once
 * with the feed pairing, and any config that produces nothing falls back to the empty panel.
 */
namespace VelriTro.WPFGUI.WindowView.EditFolder.Mapper;

using WelmeLio.Core.Collections;

using VelriTro.Engine.Function.LocationActiveStore.Model;
using VelriTro.WPFGUI.WindowView.EditFolder.ActivePanel;
using VelriTro.WPFGUI.WindowView.EditFolder.Interface;

public static class ActiveViewMapper
{
    private static readonly TypeToConstructorMappper s_objectMapOperationToOperationModel;

    static ActiveViewMapper()
    {
        s_objectMapOperationToOperationModel = new TypeToConstructorMappper();

        // Only one pairing is registered, so a PanelActiveFeedModel is built only for an
        // ActiveConfigFeed.
        s_objectMapOperationToOperationModel.Register<ActiveConfigFeed, PanelActiveFeedModel>();
    }

    public static IActivePanel CreateActiveViewModel(ActiveConfigBase activeConfig)
    {
        object objReturn = null;

        if (activeConfig != null)
        {
            objReturn = s_objectMapOperationToOperationModel.Create(activeConfig, activeConfig);
        }

        // Covers both a null config and a mapper result of null. In either case the caller gets
        // the empty panel instead of null.
        if (objReturn == null)
        {
            objReturn = new PanelActiveNoneModel();
        }

        return objReturn as IActivePanel;
    }
}
