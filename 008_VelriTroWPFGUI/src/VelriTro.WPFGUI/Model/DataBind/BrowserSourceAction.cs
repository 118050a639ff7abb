/*
 * Adds an open-link command to a bound browser entry. Both execute and can-execute forward to
 * delegates supplied at construction, and each delegate receives this entry's BrowserEntry plus
 * the command parameter.
 */
using System;
using WelmeLio.Core.MVVM.Helper;
using VelriTro.Engine.Browser;
using VelriTro.WPFGUI.Model.Browser;

namespace VelriTro.WPFGUI.Model.DataBind;

public class BrowserSourceAction : BrowserSource
{
    private readonly Action<BrowserEntry, object> _actionOpenLink;
    private readonly Func<BrowserEntry, object, bool> _funcCanOpenLink;

    public BrowserSourceAction(BrowserEntry browserEntry,
        Action<BrowserEntry, object> actionOpenLink,
        Func<BrowserEntry, object, bool> funcCanOpenLink)
        : base(browserEntry)
    {
        _actionOpenLink = actionOpenLink;
        _funcCanOpenLink = funcCanOpenLink;
    }

    private RelayCommand _relayCmdOpenLink;
    /// <summary>
    /// Built on the first read and reused after that, so every binding shares one command instance.
    /// </summary>
    public RelayCommand CommandOpenLink => _relayCmdOpenLink ??= new RelayCommand(ActionOpenLink, ActionCanOpenLink);
    private void ActionOpenLink(object objParam)
        => _actionOpenLink.Invoke(BrowserEntry, objParam);
    private bool ActionCanOpenLink(object objParam)
        => _funcCanOpenLink.Invoke(BrowserEntry, objParam);
}
