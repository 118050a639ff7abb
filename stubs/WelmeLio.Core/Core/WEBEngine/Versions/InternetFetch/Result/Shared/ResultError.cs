// Replacement of the maker's WelmeLio framework (not served): written from the project's callers.
using System;
using WelmeLio.Core.WEBEngine.Versions.InternetFetch.Interface;
using WelmeLio.Core.WEBEngine.Versions.InternetFetch.StateFlow;

namespace WelmeLio.Core.WEBEngine.Versions.InternetFetch.Result.Shared
{
    /// <summary>A fetch that failed: the status says how, the error says why.</summary>
    public class ResultError : ResultBase
    {
        public ResultError(IResourceReader resourceReader, Exception expError, ResponseStatus responseStatus) : base(resourceReader)
        {
            Error = expError;
            Status = responseStatus;
            State = FetchState.Failed;
        }

        /// <summary>The exception that ended the fetch (for HTTP errors, an HttpRequestException carrying the status code).</summary>
        public Exception Error { get; }

        /// <summary>How the fetch failed.</summary>
        public ResponseStatus Status { get; }
    }
}
