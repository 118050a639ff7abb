/*
 * Base for option panels: it keeps the option cache given at construction and lets subclasses read
 * it, with change notification from NotificationObject.
 */
using WelmeLio.Core.Common;
using VelriTro.WPFGUI.WindowView.Options.Interface;

namespace VelriTro.WPFGUI.WindowView.Options.ViewModelShared;

public abstract class OptionPanelBase : NotificationObject
{
    private readonly IOptionCache _optionCache;

    protected OptionPanelBase(IOptionCache optionCache) 
    {
        _optionCache = optionCache;
    }

    protected IOptionCache OptionCache 
    {
        get => _optionCache;
    }
}
