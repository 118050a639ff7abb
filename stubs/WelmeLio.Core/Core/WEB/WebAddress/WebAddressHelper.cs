// Replacement of the maker's WelmeLio framework (not served): written from the project's callers.
using System;

namespace WelmeLio.Core.WEB.WebAddress
{
    /// <summary>Short readable forms of web addresses (host, host and path, page name) for names of folders and pages.</summary>
    public static class WebAddressHelper
    {
        /// <summary>"example.com/dir/page.html" for an absolute address; the text given, trimmed, when there is none.</summary>
        public static string HostAndPath(Uri uri, string strFallback)
        {
            if (uri == null) return (strFallback ?? string.Empty).Trim();

            string strPath = Unescape(uri.AbsolutePath).TrimEnd('/');
            if (string.IsNullOrEmpty(uri.Host))
            {
                return uri.IsFile ? uri.LocalPath : strPath.TrimStart('/');
            }
            return uri.Host + strPath;
        }

        /// <summary>The host name in lower case; empty when there is none.</summary>
        public static string HostName(Uri uri)
        {
            return uri == null ? string.Empty : uri.Host.ToLowerInvariant();
        }

        /// <summary>The last segment of the path ("logo.png"), unescaped; the host when the path is empty.</summary>
        public static string PageName(Uri uri, string strFallback)
        {
            if (uri == null) return (strFallback ?? string.Empty).Trim();

            string[] arrSegments = uri.AbsolutePath.Split('/', StringSplitOptions.RemoveEmptyEntries);
            return arrSegments.Length > 0 ? Unescape(arrSegments[arrSegments.Length - 1]) : uri.Host;
        }

        private static string Unescape(string strValue)
        {
            try
            {
                return Uri.UnescapeDataString(strValue);
            }
            catch (UriFormatException)
            {
                return strValue;
            }
        }
    }
}
