/*
 * Backs the appearance page of the options window. Color mode and theme name are read from and
 * written straight to the shared user settings under "Appearance/..." keys, with no local copy.
 * The sorted theme list is built on first access and reused after that.
 */
using WelmeLio.Core.Text.Common;
using WelmeLio.Core.WPFGUI.Visuals.Applicator;
using WelmeLio.Core.WPFGUI.Visuals.Applicator.Model;
using WelmeLio.Core.WPFGUI.Visuals.Constant;
using System.Collections.Generic;
using System.Linq;
using VelriTro.WPFGUI.WindowView.Options.ViewModelShared;

namespace VelriTro.WPFGUI.WindowView.Options.Pages;

public class OptionPageAppearanceModel : OptionPageBase
{
    private readonly ListEntryCollection<ColorMode> _listColorModes;

    private List<ThemeItem> _listThemes;

    public OptionPageAppearanceModel(WindowOptionsModel settingsContainer) : base(settingsContainer)
    {
        _listColorModes = new ListEntryCollection<ColorMode>();
        // Filled once per page instance; ColorModes hands out this same collection.
        _listColorModes.AddRange(Enum<ColorMode>.GetDisplayList());
    }

    public override string Title 
    {
        get => "Appearance Settings";
    }

    protected internal override void PageOpen()
    {
        ViewOpen();
    }

    protected internal override void PageClose()
    {
        ViewClose();
        base.PageClose();
    }

    public ColorMode ColorMode 
    {
        // Falls back to ColorMode.Theme when nothing is stored; every read goes back to the
        // settings.
        get => SettingsContainer.UserSettings.GetValue("Appearance/ColorMode", ColorMode.Theme);
        set => SettingsContainer.UserSettings.SetValue("Appearance/ColorMode", value);
    }

    public string ColorTheme 
    {
        get => SettingsContainer.UserSettings.GetValue("Appearance/ColorTheme", "Purple");
        set => SettingsContainer.UserSettings.SetValue("Appearance/ColorTheme", value);
    }

    public List<ThemeItem> ListThemes
    {
        get
        {
            if (_listThemes == null)
            {
                // Sorted by accent hue, then brightness, then accent name as the final
                // tie-breaker, so themes of similar color sit next to each other.
                _listThemes = ThemeApplicator.ListThemes().OrderBy(item => item.AccentHSB.Hue).ThenBy(item => item.AccentHSB.Brightness).ThenBy(item => item.AccentName).ToList();
            }
            return _listThemes;
        }
    }

    public ListEntryCollection<ColorMode> ColorModes 
    {
        get => _listColorModes;
    }

    private void ViewOpen()
    {
        ViewClose();
    }

    private void ViewClose()
    {

    }
}
