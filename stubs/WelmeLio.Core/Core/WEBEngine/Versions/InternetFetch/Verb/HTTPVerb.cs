// Replacement of the maker's WelmeLio framework (not served): written from the project's callers.
namespace WelmeLio.Core.WEBEngine.Versions.InternetFetch.Verb
{
    /// <summary>What a fetch asks of the server.</summary>
    public enum HTTPVerb
    {
        /// <summary>Fetch the resource and process its content.</summary>
        Get,
        /// <summary>Detect that the resource exists, without reading its content.</summary>
        Head
    }
}
