/*
 * Bundles a browser entry with a link open mode into one read-only object, so both can be passed
 * together as a single command parameter; both values are set only by the constructor.
 */
using VelriTro.Storage.Contract.Constant;

namespace VelriTro.WPFGUI.Model.Browser;

public class BrowserCommandParams
{
	private readonly VelriTro.Engine.Browser.BrowserEntry _browserEntry;
	private readonly LinkOpenMode _openMode;

	public BrowserCommandParams(VelriTro.Engine.Browser.BrowserEntry browserEntry, LinkOpenMode openMode)
	{
		_browserEntry = browserEntry;
		_openMode = openMode;
	}

	public VelriTro.Engine.Browser.BrowserEntry BrowserEntry => _browserEntry;

	public LinkOpenMode OpenMode => _openMode;
}
