/*
 * Base rule editor view model holding a Title that only subclasses set, with change notification.
 */
using WelmeLio.Core.Common;

namespace VelriTro.WPFGUI.WindowView.AutoFile.ViewModel;

public class RuleEditor_BaseModel : NotificationObject
{
    public RuleEditor_BaseModel()
    {
    }

    private string _strPanelTitle;
    public string Title
    {
        get => _strPanelTitle;
        protected set => SetAndNotify(ref _strPanelTitle, value);
    }
}
