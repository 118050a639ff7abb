/*
 * Drives a site scan on a worker thread inherited from SiteIterateManager. Start stops any running
 * scan, installs the new ScanResult under SyncObject and starts the thread; OnThreadStopped clears
 * it again. Each link gets a LinkScanParams pointing back to this manager, so the factory builds
 * scan results that reach Report, and processed pages and resources are handed to PostProcess.
 */
using System;
using VelriTro.Engine.AsyncOperation.SiteScan;
using VelriTro.Engine.AsyncOperation.SiteScan.Extras;
using VelriTro.Engine.AsyncOperation.SiteScan.Result;
using WelmeLio.Core.Architecture.ZoneManager;
using WelmeLio.Core.WEB.Common.MIMETypes;
using WelmeLio.Core.WEBEngine.Interfaces;
using WelmeLio.Core.WEBEngine.Versions.InternetFetch.Interface;
using WelmeLio.Core.WEBEngine.Versions.InternetFetch.Result.Fetch;
using WelmeLio.Core.WEBEngine.Versions.InternetFetch.Result.Shared;
using WelmeLio.Core.WEBEngine.Versions.SiteIterator;
using WelmeLio.Core.WEBEngine.Versions.SiteIterator.Extras;
using VelriTro.Engine.AsyncOperation.SiteScan.Factory;
using VelriTro.Engine.AsyncOperation.SiteScan.Interface;

namespace VelriTro.Engine.AsyncOperation.SiteScan
{
	public class SiteScanManager : SiteIterateManager, IScanResult
	{
		#region Fields

		private ScanResult						_scanResult			 = null;

		#endregion

		#region Lifecycle

		/// <summary>
		/// The MIME table comes from the first registered IAppMIMEService, or is null when none is
		/// registered; AnchorsOnly is switched on for every scan.
		/// </summary>
		public SiteScanManager() : base(new SiteScanResultFactory(), ZoneApplication.Current.Services.FindFirst<IAppMIMEService>()?.MimeTypes)
		{
			AnchorsOnly = true;
		}

		#endregion

		public ScanResult Report
		{
			get
			{
				return _scanResult;
			}
		}

		public void Start(ScanResult scanResult)
		{
			// The report is replaced only after the running scan has been asked to stop.
			Stop();

			lock (SyncObject)
			{
				_scanResult			= scanResult;
			}
			Thread_Start();
		}

		public new void Stop()
		{
			Thread_Stop();
		}

		#region SiteIterateManager Overrides

		protected override void OnCallerStarting()
		{
			base.OnCallerStarting();
		}

		protected override int OnIdle()
		{
			return base.OnIdle();
		}

		/// <summary>
		/// Only ResultPageScan instances are posted here; error results reach the report only
		/// through their own InlineProcess.
		/// </summary>
		protected override void OnPageProcessed(ResultBase tPage)
		{
			ResultPageScan resultPageScan = tPage as ResultPageScan;

			if (resultPageScan != null)
			{
				_scanResult.PostProcess(resultPageScan);
			}

			base.OnPageProcessed(tPage);
		}

		protected override void OnResourceProcessed(ResultBase tResource)
		{
			ResultResourceScan resultResourceScan = tResource as ResultResourceScan;

			if (resultResourceScan != null)
			{
				_scanResult.PostProcess(resultResourceScan);
			}

			base.OnResourceProcessed(tResource);
		}

		protected override void OnCallerStopping()
		{
			base.OnCallerStopping();
		}

		protected override void OnThreadStopped(bool bIntended)
		{
			lock (SyncObject)
			{
				_scanResult			= null;
			}

			base.OnThreadStopped(bIntended);
		}

		protected override void OnThreadError(Exception expError)
		{
			base.OnThreadError(expError);
		}

		#endregion

		#region ILinkProcessor Implementation

		/// <summary>
		/// Fetch and detect requests carry identical parameters; passing this as the IScanResult is
		/// how each result later finds Report.
		/// </summary>
		protected override object CreateFetchParams(WebLink pageLink, bool bInternal)
		{
			return new LinkScanParams(pageLink, bInternal, this);
		}

		protected override object CreateDetectParams(WebLink pageLink, bool bInternal)
		{
			return new LinkScanParams(pageLink, bInternal, this);
		}

		#endregion
	}
}
