/*
 * Result for a fetch that ended in an error. When the fetch completes it still records the URL in
 * the scan report through InlineProcess, so failed pages appear there with a state derived from
 * whatever HTTP result they carry. Its own URL doubles as HostPage.
 */
using System;
using WelmeLio.Core.Data.Model.Enumerations;
using WelmeLio.Core.WEB.Extensions;
using WelmeLio.Core.WEBEngine.Versions.Encoding.Interface;
using WelmeLio.Core.WEBEngine.Versions.InternetFetch.Interface;
using WelmeLio.Core.WEBEngine.Versions.InternetFetch.Result.Fetch;
using WelmeLio.Core.WEBEngine.Versions.InternetFetch.Result.Process;
using WelmeLio.Core.WEBEngine.Versions.InternetFetch.Result.Shared;
using WelmeLio.Core.WEBEngine.Versions.InternetFetch.StateFlow;
using WelmeLio.Core.WEBEngine.Versions.SiteIterator.Extras;
using WelmeLio.Core.WEBEngine.Versions.SiteIterator.Interfaces;
using VelriTro.Engine.AsyncOperation.SiteScan.Extras;
using VelriTro.Engine.AsyncOperation.SiteScan.Interface;

namespace VelriTro.Engine.AsyncOperation.SiteScan.Result
{
	public class ResultPageError : ResultError, ILinkSource, IResultScan
	{
		#region Fields

		private readonly LinkScanParams						_scanParams;

		private SitePage									_sitePageTarget		= null;

		#endregion

		#region Lifecycle

		public ResultPageError(IResourceReader resourceReader, Exception expError, ResponseStatus responseStatus, LinkScanParams scanParams) : base(resourceReader, expError, responseStatus)
		{
			_scanParams		= scanParams;
		}

		#endregion

		public string HostPage
		{
			get
			{
				return URL;
			}
		}

		public LinkScanParams Params
		{
			get
			{
				return _scanParams;
			}
		}

		#region ResultBase Overrides

		protected override void OnFetchComplete()
		{
			// Reporting happens before the base completion runs; the returned page is null when
			// the URL is filtered out of the report.
			_sitePageTarget = _scanParams.ScanResult.Report.InlineProcess(this);

			base.OnFetchComplete();
		}

		#endregion
	}
}
