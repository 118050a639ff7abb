/*
 * Base view model for editor panels, giving each a change-notifying Title that only derived
 * classes can set.
 */
using WelmeLio.Core.Common;

namespace VelriTro.WPFGUI.WindowView.AutoFile.RuleEditors;

public class RuleEditor_BaseModel : NotificationObject
{
    private string _strPanelTitle;

    public RuleEditor_BaseModel()
    {
    }

    public string Title
    {
        get => _strPanelTitle;
        protected set => SetAndNotify(ref _strPanelTitle, value);
    }
}
