// Replacement of the maker's WelmeLio framework (not served): written from the project's callers.
using System;
using System.Collections.Generic;
using System.Net;
using WelmeLio.Core.WEB.Common.MIMETypes;

namespace WelmeLio.Core.WEBEngine.Versions.InternetFetch.Interface
{
    /// <summary>The answer to one request, as given to the result factory and to the result it creates.</summary>
    public interface IResourceReader
    {
        /// <summary>The address asked for.</summary>
        string URL { get; }

        /// <summary>The address that answered, after redirects (the last one tried when the request failed).</summary>
        string ResponseURL { get; }

        /// <summary>The declared content type (empty when there was no answer or none was declared).</summary>
        MIMEType ContentType { get; }

        /// <summary>The charset parameter of the Content-Type header, or null.</summary>
        string CharacterSet { get; }

        /// <summary>The declared Content-Length, or null.</summary>
        long? ContentLength { get; }

        /// <summary>The HTTP status of the final answer; 0 when the request failed without an answer (null before it was sent).</summary>
        HttpStatusCode? HTTPResult { get; }

        /// <summary>The response headers (content headers included), empty when no answer came.</summary>
        IReadOnlyDictionary<string, string> Headers { get; }

        /// <summary>When the request was sent.</summary>
        DateTime TimeStarted { get; }

        /// <summary>Time since the request was sent.</summary>
        TimeSpan Elapsed { get; }
    }
}
