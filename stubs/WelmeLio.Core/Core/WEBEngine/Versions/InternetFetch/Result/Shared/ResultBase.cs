// Replacement of the maker's WelmeLio framework (not served): written from the project's callers.
using System;
using System.Net;
using System.Threading;
using WelmeLio.Core.WEB.Common.MIMETypes;
using WelmeLio.Core.WEBEngine.Versions.InternetFetch.Interface;
using WelmeLio.Core.WEBEngine.Versions.InternetFetch.StateFlow;

namespace WelmeLio.Core.WEBEngine.Versions.InternetFetch.Result.Shared
{
    /// <summary>
    /// The outcome of one fetch. The engine creates it through an <see cref="IResultFactory"/>, calls
    /// <see cref="OnFetchInitialise"/>, reads the content (for fetch results), then calls <see cref="OnFetchComplete"/>,
    /// all on the worker thread that ran the request.
    /// </summary>
    public abstract class ResultBase : IResultBase
    {
        private readonly IResourceReader _resourceReader;

        protected ResultBase(IResourceReader resourceReader)
        {
            _resourceReader = resourceReader ?? throw new ArgumentNullException(nameof(resourceReader));
        }

        /// <summary>The answer this result was created for.</summary>
        public IResourceReader ResourceReader => _resourceReader;

        public string URL => _resourceReader.URL;

        public string ResponseURL => _resourceReader.ResponseURL;

        public string CanonicalURL { get; protected set; }

        public MIMEType ContentType => _resourceReader.ContentType;

        public HttpStatusCode? HTTPResult => _resourceReader.HTTPResult;

        public int Duration { get; internal set; }

        public TimeSpan ProcessTime { get; internal set; }

        /// <summary>True when the caller that queued the fetch asked for progress to be logged.</summary>
        public bool EnableLogging { get; internal set; }

        /// <summary>Where the result stands in its fetch.</summary>
        public FetchState State { get; internal set; } = FetchState.Created;

        /// <summary>Cancelled when the fetch is abandoned (its manager stopped, or its tracker cancelled).</summary>
        protected CancellationToken Cancellation { get; private set; }

        /// <summary>True when the fetch was abandoned.</summary>
        public bool IsCancelled => Cancellation.IsCancellationRequested;

        /// <summary>Called before the content is read (the headers are known).</summary>
        protected virtual void OnFetchInitialise()
        {
        }

        /// <summary>Called when the content was read and processed (or, for errors, when the failure is known).</summary>
        protected virtual void OnFetchComplete()
        {
        }

        // ==================== Engine ==================== //

        internal void Prepare(bool bEnableLogging, CancellationToken cancellation)
        {
            EnableLogging = bEnableLogging;
            Cancellation = cancellation;
        }

        internal void RaiseFetchInitialise()
        {
            OnFetchInitialise();
        }

        internal void RaiseFetchComplete()
        {
            OnFetchComplete();
        }

        public override string ToString()
        {
            return GetType().Name + " " + URL + (HTTPResult.HasValue ? " (" + (int)HTTPResult.Value + ")" : string.Empty);
        }
    }
}
