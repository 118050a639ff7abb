/*
 * Options page titled General Settings that exposes one value, the browser's maximum open count,
 * read from and written to user settings.
 */
using VelriTro.WPFGUI.WindowView.Options.ViewModelShared;

namespace VelriTro.WPFGUI.WindowView.Options.Pages;

public class OptionPageGeneralModel : OptionPageBase
{
    public OptionPageGeneralModel(WindowOptionsModel settingsContainer) : base(settingsContainer)
    {
    }

    public override string Title
    {
        get => "General Settings";
    }

    public int BrowserMaxOpen
    {
        // Falls back to 10 when "Browser/MaxOpen" is not stored; the setter stores whatever
        // integer it is given.
        get => SettingsContainer.UserSettings.GetValue("Browser/MaxOpen", 10);
        set => SettingsContainer.UserSettings.SetValue("Browser/MaxOpen", value);
    }

    protected internal override void PageOpen()
    {
    }
}
