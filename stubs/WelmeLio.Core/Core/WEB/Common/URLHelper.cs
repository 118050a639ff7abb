// Replacement of the maker's WelmeLio framework (not served): written from the project's callers, on System.Uri.
using System;
using System.Text;
using WelmeLio.Core.WEB.Location;

namespace WelmeLio.Core.WEB.Common
{
    /// <summary>Checks, resolves and escapes web addresses found in pages and bookmark files.</summary>
    public static class URLHelper
    {
        private static readonly string[] _arrBookmarkSchemes = { "http", "https", "ftp", "ftps", "file", "mailto", "news", "nntp", "gopher", "telnet", "irc" };

        /// <summary>True for an absolute address whose scheme is one a bookmark can hold (http, https, ftp, file, mailto ...).</summary>
        public static bool IsValidURL(string strURL)
        {
            if (string.IsNullOrWhiteSpace(strURL)) return false;
            if (!Uri.TryCreate(strURL.Trim(), UriKind.Absolute, out Uri uri)) return false;

            string strScheme = uri.Scheme.ToLowerInvariant();
            if (Array.IndexOf(_arrBookmarkSchemes, strScheme) < 0) return false;

            switch (strScheme)
            {
                case "http":
                case "https":
                case "ftp":
                case "ftps":
                    return !string.IsNullOrEmpty(uri.Host);
            }
            return true;
        }

        /// <summary>An address as typed or pasted: white space and enclosing quotes or angle brackets taken off; text without a scheme gets "http://".</summary>
        public static string CleanURL(string strURL)
        {
            string strClean = (strURL ?? string.Empty).Trim().Trim('"', '\'', '<', '>').Trim();
            if (strClean.Length == 0) return strClean;

            Url url = new Url(strClean, "http");
            return url.IsAbsolute(false) ? url.ToString() : strClean;
        }

        /// <summary>
        /// Filter for link extraction: false for links that do not lead to another resource
        /// (script, mail, data, fragment-only or empty links), true for the rest.
        /// </summary>
        public static bool FilterSpecialLink(string strURL)
        {
            if (string.IsNullOrWhiteSpace(strURL)) return false;

            string strLink = strURL.Trim();
            if (strLink.StartsWith("#", StringComparison.Ordinal)) return false;

            int iColon = strLink.IndexOf(':');
            if (iColon > 0 && strLink.IndexOfAny(new[] { '/', '?', '#' }, 0, iColon) < 0)
            {
                switch (strLink.Substring(0, iColon).ToLowerInvariant())
                {
                    case "javascript":
                    case "vbscript":
                    case "mailto":
                    case "data":
                    case "about":
                    case "tel":
                    case "sms":
                    case "callto":
                    case "skype":
                    case "blob":
                        return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Resolves a link found in a page against the page's address. A protocol-relative link ("//host/path")
        /// takes the page's scheme when bUseHostSchemaIfOpen is set, otherwise "http". Unresolvable links come back trimmed.
        /// </summary>
        public static string MakeFullResourceURL(string strBaseURL, string strURL, bool bUseHostSchemaIfOpen)
        {
            if (strURL == null) return null;

            string strLink = strURL.Trim();
            if (strLink.Length == 0) return strLink;

            Uri uriBase = null;
            if (!string.IsNullOrWhiteSpace(strBaseURL))
            {
                Uri.TryCreate(strBaseURL.Trim(), UriKind.Absolute, out uriBase);
            }

            if (strLink.StartsWith("//", StringComparison.Ordinal))
            {
                string strScheme = bUseHostSchemaIfOpen && uriBase != null && !uriBase.IsFile ? uriBase.Scheme : "http";
                return Uri.TryCreate(strScheme + ":" + strLink, UriKind.Absolute, out Uri uriOpen) ? uriOpen.AbsoluteUri : strLink;
            }

            if (Uri.TryCreate(strLink, UriKind.Absolute, out Uri uriAbsolute) && !(uriAbsolute.IsFile && !strLink.StartsWith("file:", StringComparison.OrdinalIgnoreCase)))
            {
                return uriAbsolute.OriginalString;
            }

            if (uriBase != null && Uri.TryCreate(uriBase, strLink, out Uri uriResolved))
            {
                return uriResolved.AbsoluteUri;
            }

            return strLink;
        }

        /// <summary>
        /// Escapes the characters that may not stand in an address or in a quoted HTML attribute
        /// (spaces, quotes, angle brackets, controls, non-ASCII) as %XX of their UTF-8 bytes; the rest is left as it is.
        /// </summary>
        public static string UrlEncode(string strURL)
        {
            if (string.IsNullOrEmpty(strURL)) return strURL;

            StringBuilder sbOut = new StringBuilder(strURL.Length + 16);
            byte[] abChar = new byte[4];
            for (int ii = 0; ii < strURL.Length; ii++)
            {
                char chValue = strURL[ii];
                if (chValue > ' ' && chValue < 0x7F && "\"<>`{}|\\^'".IndexOf(chValue) < 0)
                {
                    sbOut.Append(chValue);
                    continue;
                }

                int iCount;
                if (char.IsHighSurrogate(chValue) && ii + 1 < strURL.Length && char.IsLowSurrogate(strURL[ii + 1]))
                {
                    iCount = Encoding.UTF8.GetBytes(strURL, ii, 2, abChar, 0);
                    ii++;
                }
                else
                {
                    iCount = Encoding.UTF8.GetBytes(strURL, ii, 1, abChar, 0);
                }

                for (int jj = 0; jj < iCount; jj++)
                {
                    sbOut.Append('%').Append(abChar[jj].ToString("X2"));
                }
            }
            return sbOut.ToString();
        }
    }
}
