/*
 * Options page titled Document Settings holding one background-checks panel. Unlike the defaults
 * and network pages, it is built on the document settings and given null instead of a name.
 */
using VelriTro.WPFGUI.WindowView.Options.ViewModelShared;

namespace VelriTro.WPFGUI.WindowView.Options.Pages;

public class OptionPageDocumentModel : OptionPageBase
{
    private readonly PanelBackgroundChecksModel _panelBackgroundChecks;

    public OptionPageDocumentModel(WindowOptionsModel settingsContainer) : base(settingsContainer)
    {
        // Built once here, so BackgroundChecks always returns this instance.
        _panelBackgroundChecks = new PanelBackgroundChecksModel(settingsContainer.DocumentSettings, null);
    }

    public override string Title
    {
        get => "Document Settings";
    }

    public PanelBackgroundChecksModel BackgroundChecks
    {
        get => _panelBackgroundChecks;
    }

    protected internal override void PageOpen()
    {
    }
}
