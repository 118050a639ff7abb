/*
 * Result for a link that is probed for existence rather than downloaded. When detection finishes
 * it reports the URL to the scan result and fills in the page name from the referring link text if
 * no name exists yet, then lets the base complete.
 */
using WelmeLio.Core.WEB.Extensions;
using WelmeLio.Core.WEBEngine.Versions.InternetFetch.Interface;
using WelmeLio.Core.WEBEngine.Versions.InternetFetch.Result.Detect;
using WelmeLio.Core.WEBEngine.Versions.InternetFetch.Result.Shared;
using WelmeLio.Core.WEBEngine.Versions.SiteIterator.Extras;
using VelriTro.Engine.AsyncOperation.SiteScan.Extras;
using VelriTro.Engine.AsyncOperation.SiteScan.Interface;

namespace VelriTro.Engine.AsyncOperation.SiteScan.Result
{
	public class ResultResourceScan : ResultDetect, IResultScan
	{
		#region Fields

		private readonly LinkScanParams						_scanParams;

		#endregion

		#region Lifecycle

		public ResultResourceScan(IResourceReader resourceReader, LinkScanParams scanParams) : base(resourceReader)
		{
			_scanParams		= scanParams;
		}

		#endregion

		public LinkScanParams Params
		{
			get
			{
				return _scanParams;
			}
		}

		#region ResultBase Overrides

		protected override void OnDetectComplete(bool bExists)
		{
			// Null when the filter excludes this URL, hence the null-conditional call.
			SitePage sitePage = _scanParams.ScanResult.Report.InlineProcess(this);

			sitePage?.UpdateName(_scanParams.PageLink.LinkName, false);

			base.OnDetectComplete(bExists);
		}

		#endregion
	}
}
