/*
 * Runs a background fetch service for a VelriTro document that checks stored links, polls
 * active-location feeds and downloads images. The public Check and Download methods and the idle
 * routine all follow the same path: they mark the items in storage, drop any queued task for the
 * same URL and kind, then queue a fetch. The fetch's parameter object (PageInfoParams,
 * FeedInfoParams or ImageInfoParams) tells LinkCheckResultFactory which result to build. OnIdle
 * picks work in a fixed order (due feeds, then unchecked links, then stale links) and returns a
 * wait in milliseconds. Task start and completion raise the LinkCheck and ActiveLocationCheck
 * events and report response statuses to the traffic monitor.
 */
using WelmeLio.Core.Architecture.Logging;
using WelmeLio.Core.Architecture.Logging.Extentions;
using WelmeLio.Core.Architecture.Queue;
using WelmeLio.Core.Architecture.Task;
using WelmeLio.Core.Architecture.Threading.Executor.Proxy;
using WelmeLio.Core.WEB.Extensions;
using WelmeLio.Core.WEB.Interface;
using WelmeLio.Core.WEBEngine.Helper;
using WelmeLio.Core.WEBEngine.Interfaces;
using WelmeLio.Core.WEBEngine.Versions.InternetFetch;
using WelmeLio.Core.WEBEngine.Versions.InternetFetch.Interface;
using WelmeLio.Core.WEBEngine.Versions.InternetFetch.Result.Detect;
using WelmeLio.Core.WEBEngine.Versions.InternetFetch.Result.Fetch;
using WelmeLio.Core.WEBEngine.Versions.InternetFetch.Result.Shared;
using WelmeLio.Core.WEBEngine.Versions.InternetFetch.Verb;
using WelmeLio.Core.WEBEngine.Versions.ResourceFetch;
using WelmeLio.Core.WEBEngine.Versions.ResourceFetch.Shared;
using SkiaSharp;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using VelriTro.Engine.AsyncOperation.GUIOperation;
using VelriTro.Engine.AsyncOperation.OnlineCheck.Constant;
using VelriTro.Engine.AsyncOperation.OnlineCheck.Events;
using VelriTro.Engine.AsyncOperation.OnlineCheck.Extras;
using VelriTro.Engine.AsyncOperation.OnlineCheck.Factory;
using VelriTro.Engine.AsyncOperation.OnlineCheck.Result;
using VelriTro.Engine.Document;
using VelriTro.Storage.Contract.Interface.Common;
using VelriTro.Storage.Contract.Interface.Storage;
using VelriTro.Storage.Contract.Structure;

namespace VelriTro.Engine.AsyncOperation.OnlineCheck
{
    /// <summary>
    /// Link manages asynchronous operations
    /// </summary>
    public class LinkCheckManager : ResourceFetchManager
    {
        #region -= Events =-

        #region Link Check (IO_Link)

        /// <summary>
        /// Backing delegate for LinkCheck. Handlers are added and removed under SyncObject so
        /// concurrent subscribers do not lose each other.
        /// </summary>
        private event Events.LinkCheckEventDelegate _eventLinkChecked;

        public event Events.LinkCheckEventDelegate LinkCheck
        {
            add
            {
                lock (SyncObject)
                {
                    this._eventLinkChecked += value;
                }
            }
            remove
            {
                lock (SyncObject)
                {
                    this._eventLinkChecked -= value;
                }
            }
        }

        /// <summary>
        /// Copies the delegate under the lock and invokes it outside. Handlers therefore run
        /// without holding SyncObject, and an unsubscribe during the call cannot null the delegate
        /// mid-invoke.
        /// </summary>
        protected internal virtual void OnLinkCheck(string strLinkURL, CheckState checkState)
        {
            Events.LinkCheckEventDelegate temp;

            lock (SyncObject)
                temp = this._eventLinkChecked;

            if (temp != null)
                temp(this,
                    new Events.LinkCheckEventEventArgs(strLinkURL, checkState));
        }

        #endregion

        #region Active Location Check (AL)

        private event Events.ActiveLocationCheckEventDelegate _eventActiveLocationCheck;

        public event Events.ActiveLocationCheckEventDelegate ActiveLocationCheck
        {
            add
            {
                lock (SyncObject)
                {
                    this._eventActiveLocationCheck += value;
                }
            }
            remove
            {
                lock (SyncObject)
                {
                    this._eventActiveLocationCheck -= value;
                }
            }
        }

        protected internal virtual void OnActiveLocationCheck(string strLinkURL, CheckState checkState)
        {
            Events.ActiveLocationCheckEventDelegate temp;

            lock (SyncObject)
                temp = this._eventActiveLocationCheck;

            if (temp != null)
                temp(this,
                    new ActiveLocationCheckEventEventArgs(strLinkURL, checkState));
        }

        #endregion

        #endregion

        #region -= Fields =-

        /// <summary>
        /// Passed into every parameter object so results can post updates. Its processor's task
        /// count also throttles OnIdle.
        /// </summary>
        private readonly AsyncExchangeUpdate _exchangeUpdate;

        /// <summary>
        /// Holds the object returned by the document storage's Clone(), and uses it for every
        /// storage query and status update in this class.
        /// </summary>
        private readonly IVelriTroStorage _linkerStorage;

        private readonly ITrafficMonitorService _trafficMonitor;

        /// <summary>
        /// True when the document is a landing zone. In that case only two threads are used and
        /// active-location feeds are never polled.
        /// </summary>
        private readonly bool _landingZone;

        #endregion

        #region -= Constructor =-

        /// <summary>
        /// The base receives the result factory and the application's MIME types. If no
        /// IAppMIMEService is registered, the null-conditional passes null.
        /// </summary>
        internal LinkCheckManager(VelriTroDocument linkerDocument)
            : base
            (
            new LinkCheckResultFactory(),
            WelmeLio.Core.Architecture.ZoneManager.ZoneApplication.Current.Services.FindFirst<IAppMIMEService>()?.MimeTypes
            )
        {
            this._exchangeUpdate = linkerDocument.AsyncUpdate;
            this._linkerStorage = linkerDocument.VelriTroStorage.Clone();
            this._trafficMonitor = WelmeLio.Core.Architecture.ZoneManager.ZoneApplication
                .Current.Services.Locate<ITrafficMonitorService>();

            int iTargetThreads;
            if (linkerDocument.LandingZone)
            {
                iTargetThreads = 2;
                this._landingZone = true;
            }
            else
            {
                // Uses twice the core count, clamped to the range 4 to 8. For example, 1 core
                // gives 2, raised to 4; 3 cores give 6; 8 cores give 16, capped at 8.
                iTargetThreads = System.Environment.ProcessorCount * 2;
                iTargetThreads = System.Math.Max(4, iTargetThreads);
                iTargetThreads = System.Math.Min(8, iTargetThreads);
                this._landingZone = false;
            }

            this.Executor.RequiredThreads =
                iTargetThreads;
            // Fetch threads run at the lowest priority, and AutoStop is switched off on the base.
            this.Executor.ThreadPriority = System.Threading.ThreadPriority.Lowest;
            this.AutoStop = false;
        }

        protected override void DisposeObject(bool bDisposing)
        {
            base.DisposeObject(bDisposing);
        }

        #endregion

        #region -= Parameters =-

        #region Network Settings

        private Guid? _guidCurrentFolder = null;

        public Guid? CurrentFolderID
        {
            get { lock (SyncObject) { return this._guidCurrentFolder; } }
            // Changing the folder sets _includeInvalidLinks so that the next idle pass asks
            // storage for that folder's links with the flag on. It then wakes the worker so the
            // folder is handled right away rather than after the current sleep.
            set
            {
                lock (SyncObject)
                {
                    if (!Equals(this._guidCurrentFolder, value))
                    {
                        this._guidCurrentFolder = value;
                        this._includeInvalidLinks = true;
                        Thread_Wake();
                    }
                }
            }
        }

        /// <summary>
        /// One-shot flag. OnIdle clears it after any pass that runs inside the new-item window.
        /// </summary>
        private bool _includeInvalidLinks = false;

        #endregion

        #region Link Check New Items

        private bool _bEnableLinkCheckNew = false;

        public bool LinkCheckNewEnabled
        {
            get { lock (SyncObject) { return this._bEnableLinkCheckNew; } }
            set
            {
                lock (SyncObject)
                {
                    if (!Equals(this._bEnableLinkCheckNew, value))
                    {
                        this._bEnableLinkCheckNew = value;
                    }
                }
            }
        }

        #region Window

        private Extras.CheckWindow _checkWindowNew = new Extras.CheckWindow();

        public Extras.CheckWindow CheckWindowNew
        {
            get { lock (SyncObject) { return this._checkWindowNew; } }
            set
            {
                lock (SyncObject)
                {
                    if (!Equals(this._checkWindowNew, value))
                    {
                        this._checkWindowNew = value;
                    }
                }
            }
        }

        #endregion

        #endregion

        #region Link Check Old Items

        private bool _bEnableLinkCheckBG = false;

        public bool LinkCheckBackgroundEnabled
        {
            get { lock (SyncObject) { return this._bEnableLinkCheckBG; } }
            set
            {
                lock (SyncObject)
                {
                    if (!Equals(this._bEnableLinkCheckBG, value))
                    {
                        this._bEnableLinkCheckBG = value;
                    }
                }
            }
        }

        /// <summary>
        /// Age after which a checked link is due again. OnIdle also uses it to compute when the
        /// oldest check falls due.
        /// </summary>
        private TimeSpan _timeLapseCheckBG = TimeSpan.FromDays(15);

        public TimeSpan LinkCheckBackgroundLapse
        {
            get { lock (SyncObject) { return this._timeLapseCheckBG; } }
            set
            {
                lock (SyncObject)
                {
                    // Values under one day are raised to one day. For example, 6 hours is stored
                    // as 1 day.
                    value = value < TimeSpan.FromDays(1) ? TimeSpan.FromDays(1) : value;

                    if (!Equals(this._timeLapseCheckBG, value))
                    {
                        this._timeLapseCheckBG = value;
                    }
                }
            }
        }

        #region Window

        private Extras.CheckWindow _checkWindowBG = new Extras.CheckWindow();

        public Extras.CheckWindow CheckWindowBackground
        {
            get { lock (SyncObject) { return this._checkWindowBG; } }
            set
            {
                lock (SyncObject)
                {
                    if (!Equals(this._checkWindowBG, value))
                    {
                        this._checkWindowBG = value;
                    }
                }
            }
        }

        #endregion

        #endregion

        #region Image Download Items

        private bool _bEnableDownloadImages = false;

        public bool ImageDownloadEnabled
        {
            get { lock (SyncObject) { return this._bEnableDownloadImages; } }
            set
            {
                lock (SyncObject)
                {
                    if (!Equals(this._bEnableDownloadImages, value))
                    {
                        this._bEnableDownloadImages = value;
                    }
                }
            }
        }

        #endregion
        #region Active Location Items

        private bool _includeContent = true;

        public bool IncludeContent
        {
            get { lock (SyncObject) { return this._includeContent; } }
            set
            {
                lock (SyncObject)
                {
                    if (!Equals(this._includeContent, value))
                    {
                        this._includeContent = value;
                    }
                }
            }
        }

        private bool _bEnableFeedFetch = true;

        public bool EnableFeedFetch
        {
            get { lock (SyncObject) { return this._bEnableFeedFetch; } }
            set
            {
                lock (SyncObject)
                {
                    if (!Equals(this._bEnableFeedFetch, value))
                    {
                        this._bEnableFeedFetch = value;
                    }
                }
            }
        }

        #endregion

        #endregion

        /// <summary>
        /// true calls Thread_Start and false calls Thread_Stop on the base worker.
        /// </summary>
        public void StartService(bool start)
        {
            if (start)
            {
                Thread_Start();
            }
            else
            {
                Thread_Stop();
            }
        }

        public void WakeService()
        {
            Thread_Wake();
        }

        #region -= Operations =-

        #region Link Fetch

        public void CheckPage(ILinkID linkUrl, bool bManual, bool bOverwrite)
        {
            // The non-short-circuit | evaluates both operands. A manual request bypasses the
            // LinkCheckNewEnabled setting.
            if (this.LinkCheckNewEnabled | bManual)
            {
                // The storage status is set before the connection check inside _CheckPage, so it
                // is set even when nothing is queued.
                _linkerStorage.SetLoadingStatus(linkUrl);
                this._CheckPage(linkUrl.FullPath, bOverwrite);
            }
        }

        /// <summary>
        /// Same as CheckPage for a batch. Each link's FullPath is queued in list order.
        /// </summary>
        public void CheckPages(List<LinkURL> linkUrls, bool bManual, bool bOverwrite)
        {
            if (this.LinkCheckNewEnabled | bManual)
            {
                _linkerStorage.SetLoadingStatus(linkUrls);
                this._CheckPages(linkUrls.Select(l => l.FullPath), bOverwrite);
            }
        }

        #endregion

        #region Location Fetch

        public void CheckFeed(string strLinkURL, bool bManual)
        {
            if (this.LinkCheckNewEnabled | bManual)
            {
                // Sets a check lock on the location in storage before queueing the feed fetch.
                _linkerStorage.LocationActiveStorage.SetCheckLock(strLinkURL);
                this._CheckFeed(strLinkURL);
            }
        }

        /// <summary>
        /// Gated by LinkCheckNewEnabled like the page methods, not by EnableFeedFetch.
        /// </summary>
        public void CheckFeeds(IEnumerable<string> enumLinkURLs, bool bManual)
        {
            if (this.LinkCheckNewEnabled | bManual)
            {
                _linkerStorage.LocationActiveStorage.SetCheckLock(enumLinkURLs);
                this._CheckFeeds(enumLinkURLs);
            }
        }

        #endregion

        #region Image Download

        /// <summary>
        /// Gated by ImageDownloadEnabled unless the call is manual. The thumbnail format and size
        /// travel to the result inside ImageInfoParams.
        /// </summary>
        public void DownloadImage(string strImageURL, SKEncodedImageFormat thumbFormat,
            int thumbSize, bool bManual)
        {
            if (this.ImageDownloadEnabled | bManual)
            {
                this._DownloadImage(strImageURL, thumbFormat, thumbSize);
            }
        }

        public void DownloadImages(IEnumerable<string> enumImageURLs, SKEncodedImageFormat thumbFormat,
            int thumbSize, bool bManual)
        {
            if (this.ImageDownloadEnabled | bManual)
            {
                this._DownloadImages(enumImageURLs, thumbFormat, thumbSize);
            }
        }

        #endregion

        #endregion

        #region -= Default Parameters =-

        protected override void OnCallerStarting()
        {
            base.OnCallerStarting();
        }

        /// <summary>
        /// Decides what background work to queue and returns the wait before the next call. Work is
        /// only picked when the update processor has no pending tasks. Feeds take priority; link
        /// checks run only if no feed was due and thread use is under the limit.
        /// </summary>
        protected override int OnIdle()
        {
            // Pending tasks in the document's update processor. A missing exchange or processor
            // counts as 0.
            int executorTaskCount = _exchangeUpdate?.Processor?.TaskCount ?? 0;
            // Default wait: the base idle value times 200. It is kept when nothing better is
            // computed.
            int iElapse = base.OnIdle() * 200;

            // Without a connection, all queued fetches are discarded and the next check happens
            // after 1000.
            if (!TrafficMonitorHelper.HaveConnection(_trafficMonitor, true))
            {
                base.Task_List.Clear();
                return 1000;
            }

            try
            {
                if (executorTaskCount == 0)
                {
                    List<string> checkFeedLinkUrls = null;
                    bool bIdle = true;

                    #region AL Links

                    // Feeds are polled only when enabled and not in a landing zone. The paths are
                    // locked in storage before queueing, as CheckFeeds does.
                    if (this.EnableFeedFetch && !_landingZone)
                    {
                        checkFeedLinkUrls =
                            _linkerStorage.LocationActiveStorage
                                .GetPathsToCheck().ToList();

                        if (checkFeedLinkUrls.Count > 0)
                        {
                            _linkerStorage.LocationActiveStorage
                                .SetCheckLock(checkFeedLinkUrls);
                            this._CheckFeeds(checkFeedLinkUrls);
                            bIdle = false;
                        }
                    }

                    #endregion

                    #region IO Links

                    // Link checks are skipped in any pass that queued feeds.
                    if (checkFeedLinkUrls == null || checkFeedLinkUrls.Count == 0)
                    {
                        // decimal(75, 0, 0, false, 2) is 75 with scale 2, that is 0.75. No links
                        // are queued unless PercentUsedThreads() is below it.
                        if (base.Executor.PercentUsedThreads() <
                            new decimal(75, 0, 0, false, 2))
                        {
                            List<LinkURL> linkUrls = null;

                            if (LinkCheckNewEnabled)
                            {
                                // New-item checks run only while the configured window is open.
                                if (_checkWindowNew.InWindow())
                                {
                                    // The selected folder is tried first. An empty result is
                                    // turned into null so the code falls back to unchecked links
                                    // from anywhere.
                                    if (this._guidCurrentFolder != null)
                                    {
                                        linkUrls = _linkerStorage
                                            .GetUncheckedFolderLinks(this._guidCurrentFolder.Value, this._includeInvalidLinks).ToList();
                                        linkUrls = linkUrls.Count == 0 ? null : linkUrls;
                                    }

                                    if (linkUrls == null)
                                    {
                                        linkUrls = _linkerStorage
                                            .GetUncheckedLinks().ToList();
                                        linkUrls = linkUrls.Count == 0 ? null : linkUrls;
                                    }

                                    // Reset after one pass in the window, whether or not a folder
                                    // was set or links were found.
                                    _includeInvalidLinks = false;
                                }
                            }

                            // The background re-check of links older than the lapse runs only when
                            // no new-item links were found and its own window is open.
                            if (linkUrls == null && LinkCheckBackgroundEnabled)
                            {
                                if (_checkWindowBG.InWindow())
                                {
                                    linkUrls = _linkerStorage
                                        .GetLinksToCheck(LinkCheckBackgroundLapse).ToList();
                                    linkUrls = linkUrls.Count == 0 ? null : linkUrls;
                                }
                            }

                            if (linkUrls != null)
                            {
                                // Queued with bOverwrite false. The storage status is set first,
                                // as in CheckPages.
                                _linkerStorage.SetLoadingStatus(linkUrls);
                                this._CheckPages(linkUrls.Select(l => l.FullPath), false);
                                bIdle = false;
                            }
                        }
                    }

                    #endregion

                    #region Intervals

                    // When nothing was queued, the wait becomes the time until the earliest of
                    // these: the oldest check falls due, the background window opens, a feed is
                    // due, or the new-item window opens.
                    if (bIdle)
                    {
                        TimeSpan? intervalSpan = TimeSpan.MaxValue;

                        if (LinkCheckBackgroundEnabled)
                        {
                            DateTime? oldestCheckDate = _linkerStorage.GetOldestCheck();
                            if (oldestCheckDate != null)
                            {
                                // Time until the oldest check reaches the lapse. For example, with
                                // a 15-day lapse and an oldest check 10 days ago, this is 5 days;
                                // a negative value means the check is overdue.
                                intervalSpan = (oldestCheckDate.Value - (DateTime.Now - LinkCheckBackgroundLapse));
                            }
                            TimeSpan? checkWindowSpan = this._checkWindowBG.TimeToNextStart();

                            // A lifted < with a null operand is false, so a null on the right
                            // replaces the running value, and a null result leaves the default
                            // wait in place.
                            intervalSpan = intervalSpan < checkWindowSpan
                                ? intervalSpan
                                : checkWindowSpan;
                        }

                        if (EnableFeedFetch && !_landingZone)
                        {
                            TimeSpan? intervalNextCheck = null;
                            intervalNextCheck = _linkerStorage.LocationActiveStorage.TimeToNextCheck();

                            intervalSpan = intervalSpan < intervalNextCheck
                                ? intervalSpan
                                : intervalNextCheck;
                        }

                        TimeSpan? intervalSpanNew = this._checkWindowNew.TimeToNextStart();
                        intervalSpan = intervalSpan < intervalSpanNew
                                ? intervalSpan
                                : intervalSpanNew;

                        if (intervalSpan < TimeSpan.MaxValue)
                        {
                            // Capped at int.MaxValue milliseconds (about 24.8 days) and floored at
                            // 500, so an overdue (negative) span becomes 500.
                            iElapse = (int)System.Math.Min(intervalSpan.Value.TotalMilliseconds, int.MaxValue);
                            iElapse = System.Math.Max(iElapse, 500);
                        }
                    }

                    #endregion
                }
            }
            catch (Exception ex)
            {
                WelmeLio.Core.Architecture.Logging.AppLog.Output
                    .WriteError(ex.Message, "Back ground check", ex);
            }

            // While the update processor is busy, this overrides any value above. For example, 5
            // tasks give 500 + 500 = 1000, and 30 tasks give 3500, capped at 3000.
            if (executorTaskCount > 0)
            {
                iElapse = System
                    .Math.Min(500 + executorTaskCount * 100, 3000);
            }
            return iElapse;
        }

        /// <summary>
        /// Raises a Checking event for page and feed tasks before the base starts them. Image tasks
        /// raise no event.
        /// </summary>
        protected override void OnTaskStarting(ISiteFetchTask task)
        {
            if (task.Params is PageInfoParams)
            {
                this.OnLinkCheck(task.TaskUrl, CheckState.Checking);
            }

            if (task.Params is FeedInfoParams)
            {
                this.OnActiveLocationCheck(task.TaskUrl, CheckState.Checking);
            }

            base.OnTaskStarting(task);
        }

        /// <summary>
        /// Raises Checked only when the result is a ResultPageHTML or a ResultFeedDownload (or a
        /// type derived from them). Error results raise no Checked event.
        /// </summary>
        protected override void OnTaskComplete(ISiteFetchTask task)
        {
            if (task.Result is ResultPageHTML resultHtml)
            {
                this.OnLinkCheck(resultHtml.URL, CheckState.Checked);
            }

            if (task.Result is ResultFeedDownload feedDownload)
            {
                this.OnActiveLocationCheck(feedDownload.URL, CheckState.Checked);
            }

            //##
            //## traffic monitoring!
            //##
            if (task.Result is ResultError resultError)
            {
                // Error statuses go to the traffic monitor. When LogStatus returns true, the
                // worker is woken so OnIdle runs again without waiting out its sleep.
                if (TrafficMonitorHelper.LogStatus(_trafficMonitor, resultError.Status))
                {
                    base.Thread_Wake();
                }
            }
            else
            {
                // Successful results are logged as ResponseStatus.None.
                TrafficMonitorHelper.LogStatus(_trafficMonitor, ResponseStatus.None);
            }

            base.OnTaskComplete(task);
        }

        protected override void OnThreadStopped(bool bIntended)
        {
            base.OnThreadStopped(bIntended);
        }

        #endregion

        #region -= Operations =-

        #region -= PageLink =-

        /// <summary>
        /// Does nothing while the traffic monitor reports no connection.
        /// </summary>
        private void _CheckPage(string strLinkURL, bool bOverwrite)
        {
            if (TrafficMonitorHelper.HaveConnection(this._trafficMonitor))
            {
                // Removes queued page tasks for the same URL so the new request replaces them. The
                // match is ordinal and case-sensitive, so URLs that differ only in case are both
                // kept.
                base.Task_List
                    .RemoveAll(t => this._FilterPageCheck(t, strLinkURL));

                // An empty string is passed where the feed path passes an Accept list.
                // IncludeContent is read at queue time into PageInfoParams.
                base.QueueFetchTask(strLinkURL, string.Empty,
                    new PageInfoParams(this.IncludeContent, bOverwrite, this._exchangeUpdate), true);
            }
        }

        private void _CheckPages(IEnumerable<string> enumLinkURLs, bool bOverwrite)
        {
            if (TrafficMonitorHelper.HaveConnection(this._trafficMonitor))
            {
                foreach (string linkUrL in enumLinkURLs)
                {
                    base.Task_List
                        .RemoveAll(t => this._FilterPageCheck(t, linkUrL));

                    base.QueueFetchTask(linkUrL, string.Empty,
                        new PageInfoParams(this.IncludeContent, bOverwrite, this._exchangeUpdate), true);
                }
            }
        }

        #endregion

        #region -= FeedLink =-

        private void
            _CheckFeed(string strLinkURL)
        {
            if (TrafficMonitorHelper.HaveConnection(this._trafficMonitor))
            {
                base.Task_List
                    .RemoveAll(t => this._FilterFeedCheck(t, strLinkURL));

                // The HTTP Accept list prefers RSS, then RDF (q=0.8), Atom (0.6), and generic XML
                // (0.4).
                base.QueueFetchTask(strLinkURL, "application/rss+xml, application/rdf+xml;q=0.8, application/atom+xml;q=0.6, application/xml;q=0.4, text/xml;q=0.4",
                    new FeedInfoParams(this._exchangeUpdate), true);
            }
        }

        /// <summary>
        /// Each URL's queued feed task is replaced in turn. Deduplication happens only against
        /// tasks already in the list, so a URL repeated within the batch is still queued once,
        /// because each pass removes the previous one.
        /// </summary>
        private void _CheckFeeds(IEnumerable<string> enumLinkURLs)
        {
            if (TrafficMonitorHelper.HaveConnection(this._trafficMonitor))
            {
                foreach (string linkUrL in enumLinkURLs)
                {
                    base.Task_List
                        .RemoveAll(t => this._FilterFeedCheck(t, linkUrL));

                    base.QueueFetchTask(linkUrL, "application/rss+xml, application/rdf+xml;q=0.8, application/atom+xml;q=0.6, application/xml;q=0.4, text/xml;q=0.4",
                        new FeedInfoParams(this._exchangeUpdate), true);
                }
            }
        }

        #endregion

        #region -= ImageDownload =-

        private void _DownloadImage(string strImageURL, SKEncodedImageFormat thumbFormat,
            int thumbSize)
        {
            if (TrafficMonitorHelper.HaveConnection(this._trafficMonitor))
            {
                base.Task_List
                    .RemoveAll(t => this._FilterImageCheck(t, strImageURL));

                // Unlike page and feed fetches, image fetches pass false as the last
                // QueueFetchTask argument.
                base.QueueFetchTask(strImageURL, string.Empty,
                    new ImageInfoParams(this._exchangeUpdate, thumbFormat, thumbSize), false);
            }
        }

        private void _DownloadImages(IEnumerable<string> enumImageURLs, SKEncodedImageFormat thumbFormat,
            int thumbSize)
        {
            if (TrafficMonitorHelper.HaveConnection(this._trafficMonitor))
            {
                foreach (string imageUrL in enumImageURLs)
                {
                    base.Task_List
                        .RemoveAll(t => this._FilterImageCheck(t, imageUrL));

                    base.QueueFetchTask(imageUrL, string.Empty,
                        new ImageInfoParams(this._exchangeUpdate, thumbFormat, thumbSize), false);
                }
            }
        }

        #endregion

        #region Filters

        /// <summary>
        /// A task matches only when both the parameter type and the exact URL match, so a page
        /// check and a feed check of the same URL do not cancel each other.
        /// </summary>
        private bool _FilterPageCheck(ISiteFetchTask fetchTask, string strLinkURL)
        {
            return
                fetchTask.Params is PageInfoParams &&
                string.Compare(fetchTask.TaskUrl, strLinkURL, StringComparison.Ordinal) == 0;
        }

        private bool _FilterFeedCheck(ISiteFetchTask fetchTask, string strLinkURL)
        {
            return
                fetchTask.Params is FeedInfoParams &&
                string.Compare(fetchTask.TaskUrl, strLinkURL, StringComparison.Ordinal) == 0;
        }

        private bool _FilterImageCheck(ISiteFetchTask fetchTask, string strLinkURL)
        {
            return
                fetchTask.Params is ImageInfoParams &&
                string.Compare(fetchTask.TaskUrl, strLinkURL, StringComparison.Ordinal) == 0;
        }

        #endregion

        #endregion
    }
}
