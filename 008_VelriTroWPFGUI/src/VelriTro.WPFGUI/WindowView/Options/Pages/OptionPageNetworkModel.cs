/*
 * Options page titled Network Settings holding one background-checks panel, built from the user
 * settings with the name "LandingZone". It is otherwise the same as the defaults page.
 */
using VelriTro.WPFGUI.WindowView.Options.ViewModelShared;

namespace VelriTro.WPFGUI.WindowView.Options.Pages;

public class OptionPageNetworkModel : OptionPageBase
{
    private readonly PanelBackgroundChecksModel _panelBackgroundChecks;

    public OptionPageNetworkModel(WindowOptionsModel settingsContainer) : base(settingsContainer)
    {
        // Created once, so BackgroundChecks returns the same instance on every read.
        _panelBackgroundChecks = new PanelBackgroundChecksModel(settingsContainer.UserSettings, "LandingZone");
    }

    public override string Title
    {
        get => "Network Settings";
    }

    public PanelBackgroundChecksModel BackgroundChecks
    {
        get => _panelBackgroundChecks;
    }

    protected internal override void PageOpen()
    {
    }
}
