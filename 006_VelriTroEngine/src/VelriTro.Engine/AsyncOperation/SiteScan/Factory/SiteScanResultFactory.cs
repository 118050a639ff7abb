/*
 * Turns the engine's fetch, detect and error callbacks into scan-specific results. Each method
 * inspects the request's parameter object; only a LinkScanParams yields a ResultPageScan,
 * ResultResourceScan or ResultPageError respectively, and any other parameter, including null,
 * yields null.
 */
using System;
using WelmeLio.Core.WEB.Extensions;
using WelmeLio.Core.WEBEngine.Versions.InternetFetch.Interface;
using WelmeLio.Core.WEBEngine.Versions.InternetFetch.Result.Detect;
using WelmeLio.Core.WEBEngine.Versions.InternetFetch.Result.Fetch;
using WelmeLio.Core.WEBEngine.Versions.InternetFetch.Result.Shared;
using VelriTro.Engine.AsyncOperation.SiteScan.Extras;
using VelriTro.Engine.AsyncOperation.SiteScan.Result;

namespace VelriTro.Engine.AsyncOperation.SiteScan.Factory
{
	public class SiteScanResultFactory : IResultFactory
	{
		#region Semi-Private Methods

		public ResultFetch CreateFetchResult(IResourceReader	resourceReader,	object					objParam)
		{
			LinkScanParams linkParams = objParam as LinkScanParams;

			if (linkParams != null)
			{
				return new ResultPageScan(resourceReader, linkParams);
			}

			return null;
		}

		public ResultDetect CreateDetectResult(IResourceReader	resourceReader,	object					objParam)
		{
			LinkScanParams linkParams = objParam as LinkScanParams;

			if (linkParams != null)
			{
				return new ResultResourceScan(resourceReader, linkParams);
			}

			return null;
		}

		/// <summary>
		/// The exception and response status pass straight to ResultPageError, which records the
		/// failed URL in the scan report when the fetch completes.
		/// </summary>
		public ResultError CreateErrorResult(IResourceReader resourceReader, Exception expError, ResponseStatus responseStatus, object objParam)
		{
			LinkScanParams linkParams = objParam as LinkScanParams;

			if (linkParams != null)
			{
				return new ResultPageError(resourceReader, expError, responseStatus, linkParams);
			}

			return null;
		}

		#endregion
	}
}
