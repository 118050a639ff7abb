/*
 * Queues web fetches of five kinds on a background executor and logs a traffic status as each one
 * finishes. Each public Fetch method wraps the URL in an AquisitionParams that carries its kind
 * and the shared MIME map. It queues the task through the base manager, starts the worker thread
 * and returns the tracker to the caller. The AquisitionResultFactory given to the base constructor
 * later reads that kind to choose which result object handles the response. When a task ends,
 * OnTaskComplete logs its status to the traffic monitor before passing the task to the base
 * handler.
 */
using WelmeLio.Core.Architecture.Interface;
using WelmeLio.Core.Architecture.ZoneManager;
using WelmeLio.Core.WEB.Extensions;
using WelmeLio.Core.WEB.Interface;
using WelmeLio.Core.WEBEngine.Helper;
using WelmeLio.Core.WEBEngine.Interfaces;
using WelmeLio.Core.WEBEngine.Versions.InternetFetch.Interface;
using WelmeLio.Core.WEBEngine.Versions.InternetFetch.Result.Shared;
using WelmeLio.Core.WEBEngine.Versions.ResourceFetch;
using System;
using System.Threading;
using VelriTro.Engine.AsyncOperation.OnlineAquisition.Extras;
using VelriTro.Engine.AsyncOperation.OnlineAquisition.Factory;

namespace VelriTro.Engine.AsyncOperation.OnlineAquisition
{
    /// <summary>
    /// Implements an asynchronous task executor using ITracker.  When an FetchTask task is
    /// completed a call back is initiated into the callback handler specified.
    /// </summary>
    public class AquisitionManager : ResourceFetchManager
    {
        /// <summary>
        /// Resolved once in the constructor and then used for every completed task.
        /// </summary>
        private readonly ITrafficMonitorService _trafficMonitor;

        // Methods =========================================================
        public AquisitionManager() : base(new AquisitionResultFactory(), ZoneApplication.Current.Services.FindFirst<IAppMIMEService>()?.MimeTypes)
        {
            // The MIME map passed to the base constructor uses the null-conditional operator, so
            // it is null when FindFirst finds no MIME service. That null then reaches every
            // AquisitionParams and the link extractor.
            _trafficMonitor = ZoneApplication.Current.Services.Locate<ITrafficMonitorService>();

            // How many threads should simultaneously be used for fetching.
            Executor.RequiredThreads = 2;
            // Don't let the executor overwhelm the controling system.
            Executor.ThreadPriority = ThreadPriority.BelowNormal;
        }

        #region Disposable Support
        protected override void DisposeObject(bool bDisposing)
        {
            base.DisposeObject(bDisposing);
        }
        #endregion

        public ITracker FetchPage(string strLinkURL, Action<ITracker> actComplete)
        {
            // All five Fetch methods pass the same empty string and true flag, and differ only in
            // the AquisitionParams kind, so the factory alone decides how each result differs.
            var waiter = QueueFetchTask(strLinkURL, string.Empty, new AquisitionParams(AquisitionParams.Type.Page, MIMETypes), actComplete, true);

            // Runs after the task is queued, and runs on every fetch call.
            Thread_Start();

            return waiter;
        }

        public ITracker FetchDisplayPage(string strLinkURL, Action<ITracker> actComplete)
        {
            var waiter = QueueFetchTask(strLinkURL, string.Empty, new AquisitionParams(AquisitionParams.Type.PageDisplay, MIMETypes), actComplete, true);

            Thread_Start();

            return waiter;
        }

        public ITracker FetchImage(string strLinkURL, Action<ITracker> actComplete)
        {
            var waiter = QueueFetchTask(strLinkURL, string.Empty, new AquisitionParams(AquisitionParams.Type.Image, MIMETypes), actComplete, true);

            Thread_Start();

            return waiter;
        }

        public ITracker FetchAnalysis(string strLinkURL, Action<ITracker> actComplete)
        {
            var waiter = QueueFetchTask(strLinkURL, string.Empty, new AquisitionParams(AquisitionParams.Type.Analysis, MIMETypes), actComplete, true);

            Thread_Start();

            return waiter;
        }

        public ITracker FetchPageLinks(string strLinkURL, Action<ITracker> actComplete)
        {
            var waiter = QueueFetchTask(strLinkURL, string.Empty, new AquisitionParams(AquisitionParams.Type.Links, MIMETypes), actComplete, true);

            Thread_Start();

            return waiter;
        }

        /// <summary>
        /// Callback from Executor when a task is complete.  Log the traffic status of the task
        /// and pass it on to the base handler.
        /// </summary>
        protected override void OnTaskComplete(ISiteFetchTask task)
        {
            // Only a ResultError carries a status. Any other result, including a successful fetch,
            // is logged as ResponseStatus.Incomplete.
            TrafficMonitorHelper.LogStatus(_trafficMonitor, task.Result is ResultError resultError ? resultError.Status : ResponseStatus.Incomplete);

            base.OnTaskComplete(task);
        }
    }
}
