/*
 * Panel model for feed configs. It copies the feed path into an editable field and writes each
 * real change straight back to the config.
 */
namespace VelriTro.WPFGUI.WindowView.EditFolder.ActivePanel;

using VelriTro.Engine.Function.LocationActiveStore.Model;

public class PanelActiveFeedModel : PanelActiveBaseModel
{
    private string _pathEdit;

    public PanelActiveFeedModel(ActiveConfigBase activeConfig)
        : base(activeConfig)
    {
        _pathEdit = ActiveConfigLocal.Path;
    }

    #region Binding Methods

    public string PathEdit
    {
        get => _pathEdit;
        set
        {
            // The config is written only when SetAndNotify reports a change, so setting the same
            // path again leaves the config untouched.
            if (SetAndNotify(ref _pathEdit, value))
            {
                ActiveConfigLocal.Path = _pathEdit;
            }
        }
    }

    #endregion

    public ActiveConfigFeed ActiveConfigLocal => this.ActiveConfig as ActiveConfigFeed;
}
