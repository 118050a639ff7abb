// Replacement of the maker's WelmeLio framework (not served): written from the project's callers.
namespace WelmeLio.Core.WEBEngine.Versions.InternetFetch.StateFlow
{
    /// <summary>Where a result stands in its fetch.</summary>
    public enum FetchState
    {
        /// <summary>Created by the factory; nothing read yet.</summary>
        Created,
        /// <summary>Initialised; the content is being read.</summary>
        Processing,
        /// <summary>The content was read and the result completed.</summary>
        Complete,
        /// <summary>The fetch failed; the result holds the error.</summary>
        Failed
    }
}
