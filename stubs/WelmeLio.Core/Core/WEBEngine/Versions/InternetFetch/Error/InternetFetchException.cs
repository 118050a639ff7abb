// Replacement of the maker's WelmeLio framework (not served): written from the project's callers.
using System;
using WelmeLio.Core.WEBEngine.Versions.InternetFetch.Result.Shared;

namespace WelmeLio.Core.WEBEngine.Versions.InternetFetch.Error
{
    /// <summary>Thrown when the result of a failed fetch is read: carries the failed result (its address and status).</summary>
    public class InternetFetchException : Exception
    {
        public InternetFetchException(ResultError result)
            : base(result.Error?.Message ?? $"Fetching '{result.URL}' failed.", result.Error)
        {
            Result = result;
        }

        public ResultError Result { get; }
    }
}
