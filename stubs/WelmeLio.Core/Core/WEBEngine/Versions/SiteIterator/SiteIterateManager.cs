// Replacement of the maker's WelmeLio framework (not served): written from the project's callers.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using WelmeLio.Core.WEB.Common.MIMETypes;
using WelmeLio.Core.WEB.Location;
using WelmeLio.Core.WEBEngine.Versions.InternetFetch.Interface;
using WelmeLio.Core.WEBEngine.Versions.InternetFetch.Result.Shared;
using WelmeLio.Core.WEBEngine.Versions.InternetFetch.Verb;
using WelmeLio.Core.WEBEngine.Versions.ResourceFetch;
using WelmeLio.Core.WEBEngine.Versions.ResourceFetch.Shared;
using WelmeLio.Core.WEBEngine.Versions.SiteIterator.Extras;
using WelmeLio.Core.WEBEngine.Versions.SiteIterator.Interfaces;

namespace WelmeLio.Core.WEBEngine.Versions.SiteIterator
{
    /// <summary>
    /// Walks a site from <see cref="SiteURL"/>: pages on the site's host are fetched (GET, with the factory's fetch result,
    /// whose link capture hands their links back through <see cref="ProcessLink"/>); links leading off the site, and
    /// resources, are only detected (HEAD). Each address is visited once. The manager thread ends when nothing is left.
    /// </summary>
    public class SiteIterateManager : FetchManagerBase, ILinkProcessor
    {
        private static readonly TimeSpan RateWindow = TimeSpan.FromSeconds(5);

        private readonly HashSet<string> _setVisited = new HashSet<string>(StringComparer.Ordinal);
        private readonly Queue<TimeSpan> _queueCompleted = new Queue<TimeSpan>();
        private readonly Stopwatch _stopwatch = Stopwatch.StartNew();

        private Url _siteUrl;
        private bool _bAnchorsOnly;

        public SiteIterateManager(IResultFactory resultFactory, MIMETypeFileMap mimeTypes) : base(resultFactory, mimeTypes)
        {
            Executor.RequiredThreads = 4;
            AutoStop = true;
        }

        /// <summary>The start page; its host decides which links are internal.</summary>
        public Url SiteURL
        {
            get { lock (SyncObject) { return _siteUrl; } }
            set { lock (SyncObject) { _siteUrl = value; } }
        }

        /// <summary>Follow links to pages only (anchors, areas, frames), not the resources pages load.</summary>
        public bool AnchorsOnly
        {
            get { lock (SyncObject) { return _bAnchorsOnly; } }
            set { lock (SyncObject) { _bAnchorsOnly = value; } }
        }

        /// <summary>Pages and resources completed per second, over the last five seconds.</summary>
        public double PagesPerSecond
        {
            get
            {
                lock (_queueCompleted)
                {
                    TrimRate();
                    return _queueCompleted.Count / RateWindow.TotalSeconds;
                }
            }
        }

        /// <summary>Stops the walk (fetches running are cancelled).</summary>
        public void Stop()
        {
            Thread_Stop();
        }

        // ==================== ILinkProcessor ==================== //

        public void ProcessLink(ILinkSource linkSource, WebLink webLink)
        {
            if (webLink == null || string.IsNullOrEmpty(webLink.PageUrl))
            {
                return;
            }

            if (webLink.IsResource && AnchorsOnly)
            {
                return;
            }

            if (!Uri.TryCreate(webLink.PageUrl, UriKind.Absolute, out Uri uri))
            {
                return;
            }

            if (!MarkVisited(uri.AbsoluteUri))
            {
                return;
            }

            bool bInternal = IsInternal(uri);
            if (bInternal && !webLink.IsResource && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps))
            {
                QueueTask(new SiteFetchTask(uri.AbsoluteUri, string.Empty, CreateFetchParams(webLink, true), HTTPVerb.Get, false, null), false);
            }
            else
            {
                QueueTask(new SiteFetchTask(uri.AbsoluteUri, string.Empty, CreateDetectParams(webLink, bInternal), HTTPVerb.Head, false, null), false);
            }
        }

        // ==================== Overridables ==================== //

        /// <summary>The parameters handed to the result factory for a page to fetch.</summary>
        protected virtual object CreateFetchParams(WebLink pageLink, bool bInternal)
        {
            return pageLink;
        }

        /// <summary>The parameters handed to the result factory for a link only detected.</summary>
        protected virtual object CreateDetectParams(WebLink pageLink, bool bInternal)
        {
            return pageLink;
        }

        /// <summary>On a worker thread: a fetched page's result completed (null when the factory wanted none).</summary>
        protected virtual void OnPageProcessed(ResultBase tPage)
        {
        }

        /// <summary>On a worker thread: a detected link's result completed (null when the factory wanted none).</summary>
        protected virtual void OnResourceProcessed(ResultBase tResource)
        {
        }

        // ==================== FetchManagerBase ==================== //

        protected override void OnCallerStarting()
        {
            Task_List.Clear();
            ResetTasksExecuted();
            lock (_setVisited)
            {
                _setVisited.Clear();
            }

            lock (_queueCompleted)
            {
                _queueCompleted.Clear();
            }

            base.OnCallerStarting();

            Url siteUrl = SiteURL;
            if (siteUrl?.Uri != null)
            {
                string strStart = siteUrl.Uri.AbsoluteUri;
                ProcessLink(null, new WebLink(strStart, string.Empty, null, false));
            }
        }

        protected override int OnIdle()
        {
            base.OnIdle();
            return 100;
        }

        protected override void OnTaskComplete(ISiteFetchTask task)
        {
            ResultBase result = task.Result;

            // A page reached through a redirect counts as visited at its final address too.
            if (result != null && !string.IsNullOrEmpty(result.ResponseURL))
            {
                MarkVisited(result.ResponseURL);
            }

            if (result is ILinkSource linkSource && !string.IsNullOrEmpty(linkSource.HostPage))
            {
                MarkVisited(linkSource.HostPage);
            }

            if (task.Verb == HTTPVerb.Get)
            {
                OnPageProcessed(result);
            }
            else
            {
                OnResourceProcessed(result);
            }

            lock (_queueCompleted)
            {
                _queueCompleted.Enqueue(_stopwatch.Elapsed);
                TrimRate();
            }

            base.OnTaskComplete(task);
        }

        // ==================== Internals ==================== //

        private bool MarkVisited(string strUrl)
        {
            string strKey = strUrl;
            int iHash = strKey.IndexOf('#');
            if (iHash >= 0)
            {
                strKey = strKey.Substring(0, iHash);
            }

            lock (_setVisited)
            {
                return _setVisited.Add(strKey);
            }
        }

        private bool IsInternal(Uri uri)
        {
            Uri siteUri = SiteURL?.Uri;
            if (siteUri == null)
            {
                return false;
            }

            return string.Equals(TrimWWW(uri.Host), TrimWWW(siteUri.Host), StringComparison.OrdinalIgnoreCase);
        }

        private static string TrimWWW(string strHost)
        {
            return strHost.StartsWith("www.", StringComparison.OrdinalIgnoreCase) ? strHost.Substring(4) : strHost;
        }

        private void TrimRate()
        {
            TimeSpan tsOldest = _stopwatch.Elapsed - RateWindow;
            while (_queueCompleted.Count > 0 && _queueCompleted.Peek() < tsOldest)
            {
                _queueCompleted.Dequeue();
            }
        }
    }
}
