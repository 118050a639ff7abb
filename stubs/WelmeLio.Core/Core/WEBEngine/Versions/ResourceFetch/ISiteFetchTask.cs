// Replacement of the maker's WelmeLio framework (not served): written from the project's callers.
using WelmeLio.Core.Architecture.Interface;
using WelmeLio.Core.WEBEngine.Versions.InternetFetch.Result.Shared;
using WelmeLio.Core.WEBEngine.Versions.InternetFetch.Verb;

namespace WelmeLio.Core.WEBEngine.Versions.ResourceFetch
{
    /// <summary>One queued fetch: what to fetch, the caller's parameters, and (once run) its result.</summary>
    public interface ISiteFetchTask : ITracker
    {
        /// <summary>The address to fetch.</summary>
        string TaskUrl { get; }

        /// <summary>The Accept header to send (empty for the default).</summary>
        string Accept { get; }

        /// <summary>The caller's parameters, handed to the result factory.</summary>
        object Params { get; }

        /// <summary>Get reads the content; Head only detects the resource.</summary>
        HTTPVerb Verb { get; }

        /// <summary>Whether the result should log its progress.</summary>
        bool EnableLogging { get; }

        /// <summary>The result the factory created (null before the fetch ran, or when the factory wanted none).</summary>
        new ResultBase Result { get; }
    }
}
