/*
 * Parameter object attached to each fetch or detect request; it travels with the request so the
 * result built for it can reach the originating link, its internal/external flag, and the scan
 * owner whose Report receives the page.
 */
using WelmeLio.Core.WEBEngine.Versions.SiteIterator.Extras;
using VelriTro.Engine.AsyncOperation.SiteScan.Interface;

namespace VelriTro.Engine.AsyncOperation.SiteScan.Extras
{
	public class LinkScanParams
	{
		#region Fields

		private readonly WebLink						_pageLink;
		private readonly bool							_bInternal;
		private readonly IScanResult					_scanResult;

		#endregion

		#region Lifecycle
		
		internal LinkScanParams(WebLink pageLink, bool bInternal, IScanResult scanResult)
		{
			_pageLink			= pageLink;
			_bInternal			= bInternal;
			_scanResult			= scanResult;
		}

		#endregion

		public WebLink PageLink
		{
			get
			{
				return _pageLink;
			}
		}

		public bool Internal
		{
			get
			{
				return _bInternal;
			}
		}

		public IScanResult ScanResult
		{
			get
			{
				return _scanResult;
			}
		}
	}
}
