// Replacement of the maker's WelmeLio framework (not served): written from the project's callers.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net;
using System.Net.Http;
using WelmeLio.Core.WEB.Common.MIMETypes;
using WelmeLio.Core.WEBEngine.Versions.InternetFetch.Interface;

namespace WelmeLio.Core.WEBEngine.Versions.InternetFetch
{
    /// <summary>The answer to one request (filled in by <see cref="InternetFetchEngine"/> as the request proceeds).</summary>
    public class ResourceReader : IResourceReader
    {
        private static readonly IReadOnlyDictionary<string, string> NoHeaders = new Dictionary<string, string>();

        private readonly Stopwatch _stopwatch = Stopwatch.StartNew();

        public ResourceReader(string strURL)
        {
            URL = strURL ?? string.Empty;
            ResponseURL = URL;
            ContentType = MIMEType.Empty;
            Headers = NoHeaders;
            TimeStarted = DateTime.Now;
        }

        public string URL { get; }

        public string ResponseURL { get; private set; }

        public MIMEType ContentType { get; private set; }

        public string CharacterSet { get; private set; }

        public long? ContentLength { get; private set; }

        public HttpStatusCode? HTTPResult { get; private set; }

        public IReadOnlyDictionary<string, string> Headers { get; private set; }

        public DateTime TimeStarted { get; }

        public TimeSpan Elapsed => _stopwatch.Elapsed;

        /// <summary>Records the address a request is being sent to (each redirect hop).</summary>
        internal void SetRequestUri(Uri uri)
        {
            ResponseURL = uri.AbsoluteUri;
        }

        /// <summary>Replaces a missing or generic content type with one inferred (from the file name of the address).</summary>
        internal void SetInferredContentType(MIMEType contentType)
        {
            if (contentType != null)
            {
                ContentType = contentType;
            }
        }

        /// <summary>Marks a request that ended without any HTTP answer: the status becomes 0.</summary>
        internal void SetNoAnswer()
        {
            if (!HTTPResult.HasValue)
            {
                HTTPResult = 0;
            }
        }

        /// <summary>Records an answer: status, headers and content type.</summary>
        internal void SetResponse(HttpResponseMessage response)
        {
            HTTPResult = response.StatusCode;

            Dictionary<string, string> headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            foreach (KeyValuePair<string, IEnumerable<string>> header in response.Headers)
            {
                headers[header.Key] = string.Join(", ", header.Value);
            }

            if (response.Content != null)
            {
                foreach (KeyValuePair<string, IEnumerable<string>> header in response.Content.Headers)
                {
                    headers[header.Key] = string.Join(", ", header.Value);
                }

                ContentLength = response.Content.Headers.ContentLength;
                string strMediaType = response.Content.Headers.ContentType?.MediaType;
                ContentType = string.IsNullOrEmpty(strMediaType) ? MIMEType.Empty : MIMEType.Parse(strMediaType);
                CharacterSet = response.Content.Headers.ContentType?.CharSet;
            }
            else
            {
                ContentLength = null;
                ContentType = MIMEType.Empty;
                CharacterSet = null;
            }

            Headers = headers;
        }
    }
}
