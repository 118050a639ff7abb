// Replacement of the maker's WelmeLio framework (not served): written from the project's callers.
using System;
using WelmeLio.Core.Architecture.Interface;
using WelmeLio.Core.WEB.Common.MIMETypes;
using WelmeLio.Core.WEBEngine.Versions.InternetFetch.Interface;
using WelmeLio.Core.WEBEngine.Versions.InternetFetch.Verb;
using WelmeLio.Core.WEBEngine.Versions.ResourceFetch.Shared;

namespace WelmeLio.Core.WEBEngine.Versions.ResourceFetch
{
    /// <summary>
    /// Fetches queued addresses on worker threads; the result factory picks each result's class from the answer,
    /// and the result processes the content. Callers queue with <see cref="QueueFetchTask(string, string, object, bool)"/>
    /// and start the manager thread with <c>Thread_Start</c>.
    /// </summary>
    public class ResourceFetchManager : FetchManagerBase
    {
        public ResourceFetchManager(IResultFactory resultFactory, MIMETypeFileMap mimeTypes) : base(resultFactory, mimeTypes)
        {
        }

        /// <summary>
        /// Queues a GET of <paramref name="strURL"/> (Accept <paramref name="strAccept"/>, empty for the default);
        /// <paramref name="objParams"/> goes to the result factory; <paramref name="bEnableLogging"/> lets the result log its progress.
        /// </summary>
        public ISiteFetchTask QueueFetchTask(string strURL, string strAccept, object objParams, bool bEnableLogging)
        {
            return QueueFetchTask(strURL, strAccept, objParams, null, bEnableLogging);
        }

        /// <summary>As <see cref="QueueFetchTask(string, string, object, bool)"/>; <paramref name="actComplete"/> runs (on the worker thread) when the fetch ended.</summary>
        public ISiteFetchTask QueueFetchTask(string strURL, string strAccept, object objParams, Action<ITracker> actComplete, bool bEnableLogging)
        {
            SiteFetchTask task = new SiteFetchTask(strURL, strAccept, objParams, HTTPVerb.Get, bEnableLogging, actComplete);
            QueueTask(task, false);
            return task;
        }
    }
}
