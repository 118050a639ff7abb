// Replacement of the maker's WelmeLio framework (not served): written from the project's callers, on System.Uri.
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using WelmeLio.Core.WEB.Location.Extras;
using WelmeLio.Core.WEB.WebAddress;

namespace WelmeLio.Core.WEB.Location
{
    /// <summary>A web address; text without a scheme takes the default scheme given.</summary>
    public class Url
    {
        private static readonly Regex _regexScheme = new Regex(@"^([a-z][a-z0-9+.\-]*://|(mailto|javascript|data|about|news|tel):)", RegexOptions.IgnoreCase);

        private readonly string _strText;
        private readonly Uri _uri;
        private bool _bLastPathIsPage;

        public Url(string strUrl, string strDefaultScheme = null)
        {
            _strText = strUrl?.Trim() ?? string.Empty;

            string strAbsolute = _strText;
            if (strAbsolute.Length > 0 && strDefaultScheme != null && !_regexScheme.IsMatch(strAbsolute))
            {
                strAbsolute = strDefaultScheme + "://" + strAbsolute.TrimStart('/');
            }

            Uri.TryCreate(strAbsolute, UriKind.Absolute, out _uri);
        }

        public Uri Uri => _uri;

        /// <summary>True for an absolute address; with requireHost, only one that names a host.</summary>
        public bool IsAbsolute(bool requireHost)
        {
            return _uri != null && (!requireHost || !string.IsNullOrEmpty(_uri.Host));
        }

        /// <summary>Scheme and authority, e.g. "https://example.com:8080".</summary>
        public string SchemaAndDomain()
        {
            return _uri == null ? string.Empty : _uri.GetLeftPart(UriPartial.Authority);
        }

        /// <summary>Everything after the authority: path, query and fragment.</summary>
        public string PathAndQuery()
        {
            return _uri == null ? _strText : _uri.AbsoluteUri.Substring(SchemaAndDomain().Length);
        }

        /// <summary>True when no text was given.</summary>
        public bool IsEmpty() => _strText.Length == 0;

        /// <summary>The host name in lower case ("example.com"); empty when there is none.</summary>
        public string HostName() => WebAddressHelper.HostName(_uri);

        /// <summary>Host and path without scheme, query or trailing slash ("example.com/dir/page.html"); the text given when not an address.</summary>
        public string HostAndPath() => WebAddressHelper.HostAndPath(_uri, _strText);

        /// <summary>The last path segment ("logo.png"), or the host when the path is empty.</summary>
        public string PageName() => WebAddressHelper.PageName(_uri, _strText);

        /// <summary>From now on the last part of the path is the page even when the address ends with '/' ("/a/b/": folder "a", page "b").</summary>
        public void LastPathToPage()
        {
            _bLastPathIsPage = true;
        }

        /// <summary>Host and the folders of the path, without the page, unescaped ("example.com/dir"); empty when not an address.</summary>
        public string PagePath()
        {
            if (_uri == null) return string.Empty;

            List<string> listParts = new List<string>(_uri.AbsolutePath.Split('/', StringSplitOptions.RemoveEmptyEntries));
            if (listParts.Count > 0 && (_bLastPathIsPage || !_uri.AbsolutePath.EndsWith('/')))
            {
                listParts.RemoveAt(listParts.Count - 1);
            }

            if (!string.IsNullOrEmpty(_uri.Host))
            {
                listParts.Insert(0, _uri.Host);
            }

            return Uri.UnescapeDataString(string.Join("/", listParts));
        }

        private UrlPartCollection _parts;

        /// <summary>The pieces of the address: scheme, host labels, port, path segments, query, fragment.</summary>
        public UrlPartCollection Parts => _parts ??= UrlPartCollection.FromUri(_uri);

        public override string ToString()
        {
            return _uri == null ? _strText : _uri.AbsoluteUri;
        }
    }
}
