/*
 * Options page titled Default Settings whose content is one background-checks panel, built from
 * the user settings with the name "Defaults". Opening the page does nothing, so PageOpen is empty.
 */
using VelriTro.WPFGUI.WindowView.Options.ViewModelShared;

namespace VelriTro.WPFGUI.WindowView.Options.Pages;

public class OptionPageDefaultsModel : OptionPageBase
{
    private readonly PanelBackgroundChecksModel _panelBackgroundChecks;

    public OptionPageDefaultsModel(WindowOptionsModel settingsContainer) : base(settingsContainer)
    {
        // The panel is created once per page model, so every read of BackgroundChecks returns this
        // same instance.
        _panelBackgroundChecks = new PanelBackgroundChecksModel(settingsContainer.UserSettings, "Defaults");
    }

    public override string Title
    {
        get => "Default Settings";
    }

    public PanelBackgroundChecksModel BackgroundChecks
    {
        get => _panelBackgroundChecks;
    }

    protected internal override void PageOpen()
    {
    }
}
