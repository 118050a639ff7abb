// Replacement of the maker's WelmeLio framework (not served): written from the project's callers.
using System;
using System.Net;
using WelmeLio.Core.WEB.Common.MIMETypes;

namespace WelmeLio.Core.WEBEngine.Versions.InternetFetch.Interface
{
    /// <summary>What every fetch result tells about its request.</summary>
    public interface IResultBase
    {
        /// <summary>The address asked for.</summary>
        string URL { get; }

        /// <summary>The address that answered, after redirects.</summary>
        string ResponseURL { get; }

        /// <summary>The canonical address the page declares, when a processor found one.</summary>
        string CanonicalURL { get; }

        /// <summary>The content type the server declared.</summary>
        MIMEType ContentType { get; }

        /// <summary>The HTTP status of the final answer; 0 when the request failed without an answer.</summary>
        HttpStatusCode? HTTPResult { get; }

        /// <summary>Milliseconds from sending the request to having read the content (the load time).</summary>
        int Duration { get; }

        /// <summary>Time from sending the request to the end of processing (before completion).</summary>
        TimeSpan ProcessTime { get; }
    }
}
