// Replacement of the maker's WelmeLio framework (not served): written from the project's callers.
namespace WelmeLio.Core.WEBEngine.Versions.InternetFetch.Result.Shared
{
    /// <summary>How a fetch ended, from the request's point of view.</summary>
    public enum ResponseStatus
    {
        /// <summary>No status to report (a completed fetch that is not an error).</summary>
        None,
        /// <summary>The fetch did not run to its end (cancelled, or no result was wanted).</summary>
        Incomplete,
        /// <summary>2xx: the resource was received.</summary>
        Success,
        /// <summary>3xx that could not be followed: no Location, a loop, or too many hops.</summary>
        Redirect,
        /// <summary>4xx where the resource exists but was refused (401, 403, 405, 407, 429, 451).</summary>
        ClientFail,
        /// <summary>4xx where the resource is wrong or missing (400, 404, 410 and the others).</summary>
        ClientError,
        /// <summary>The request took longer than the timeout (or the server answered 408).</summary>
        ClientTimedOut,
        /// <summary>The server ended the response before it was complete.</summary>
        ClientAbortedByServer,
        /// <summary>A known scheme that is not fetched over HTTP (ftp, file, ...).</summary>
        ProtocolToDo,
        /// <summary>5xx, or an answer that broke the HTTP protocol.</summary>
        ProtocolError,
        /// <summary>The address is malformed or its scheme is unknown.</summary>
        ProtocolUnknown,
        /// <summary>The TLS handshake or certificate failed.</summary>
        ConnectionNotSecure,
        /// <summary>The connection was reset or closed while in use.</summary>
        ConnectionClosed,
        /// <summary>The host name did not resolve or the host could not be reached.</summary>
        ConnectionFailure,

        // Synonyms used by callers (same value): a 404 is a ClientError, a 5xx a ProtocolError.
        NotFound = ClientError,
        Unavailable = ProtocolError,
        RespondRedirect = Redirect
    }
}
