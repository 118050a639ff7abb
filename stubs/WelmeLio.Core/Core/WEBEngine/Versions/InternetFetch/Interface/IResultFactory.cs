// Replacement of the maker's WelmeLio framework (not served): written from the project's callers.
using System;
using WelmeLio.Core.WEBEngine.Versions.InternetFetch.Result.Detect;
using WelmeLio.Core.WEBEngine.Versions.InternetFetch.Result.Fetch;
using WelmeLio.Core.WEBEngine.Versions.InternetFetch.Result.Shared;

namespace WelmeLio.Core.WEBEngine.Versions.InternetFetch.Interface
{
    /// <summary>Chooses the result class for an answer (usually by its content type).</summary>
    public interface IResultFactory
    {
        /// <summary>A result that reads and processes the content; null when the content is not wanted.</summary>
        ResultFetch CreateFetchResult(IResourceReader resourceReader, object objParam);

        /// <summary>A result that only records that the resource exists (its content is not read).</summary>
        ResultDetect CreateDetectResult(IResourceReader resourceReader, object objParam);

        /// <summary>A result for a request that failed.</summary>
        ResultError CreateErrorResult(IResourceReader resourceReader, Exception expError, ResponseStatus responseStatus, object objParam);
    }
}
