// Replacement of the maker's WelmeLio framework (not served): written from the project's callers.
using System;
using System.Collections.Generic;
using System.Linq;

namespace WelmeLio.Core.WEB.Location.Extras
{
    /// <summary>The role of a piece of an address.</summary>
    public enum PartType
    {
        None,
        /// <summary>The scheme ("https").</summary>
        Scheme,
        /// <summary>A label of the host name ("www", "example", "com").</summary>
        Long,
        /// <summary>The port number.</summary>
        Port,
        /// <summary>A segment of the path, unescaped.</summary>
        Path,
        /// <summary>A name or value of the query, unescaped.</summary>
        Search,
        /// <summary>The fragment (the "reference" after '#'), unescaped.</summary>
        Refference
    }

    /// <summary>One piece of an address with its role.</summary>
    public class UrlPart
    {
        public UrlPart(PartType partType, string strValue)
        {
            Type = partType;
            Value = strValue ?? string.Empty;
        }

        public PartType Type { get; }

        public string Value { get; }

        public override string ToString() => Type + ":" + Value;
    }

    /// <summary>The pieces of an address in the order they are written.</summary>
    public class UrlPartCollection : List<UrlPart>
    {
        /// <summary>The pieces of one role, in order.</summary>
        public IEnumerable<UrlPart> Filter(PartType partType) => this.Where(part => part.Type == partType);

        /// <summary>Splits an address into scheme, host labels, port, path segments, query names and values, and fragment.</summary>
        public static UrlPartCollection FromUri(Uri uri)
        {
            UrlPartCollection parts = new UrlPartCollection();
            if (uri == null) return parts;

            parts.Add(new UrlPart(PartType.Scheme, uri.Scheme));

            if (!string.IsNullOrEmpty(uri.Host))
            {
                foreach (string strLabel in uri.Host.Split('.', StringSplitOptions.RemoveEmptyEntries))
                {
                    parts.Add(new UrlPart(PartType.Long, strLabel));
                }
            }
            if (!uri.IsDefaultPort && uri.Port > 0)
            {
                parts.Add(new UrlPart(PartType.Port, uri.Port.ToString()));
            }

            foreach (string strSegment in uri.AbsolutePath.Split('/', StringSplitOptions.RemoveEmptyEntries))
            {
                parts.Add(new UrlPart(PartType.Path, Unescape(strSegment)));
            }

            string strQuery = uri.Query.TrimStart('?');
            foreach (string strPair in strQuery.Split('&', StringSplitOptions.RemoveEmptyEntries))
            {
                foreach (string strItem in strPair.Split('=', 2))
                {
                    if (strItem.Length > 0) parts.Add(new UrlPart(PartType.Search, Unescape(strItem.Replace('+', ' '))));
                }
            }

            string strFragment = uri.Fragment.TrimStart('#');
            if (strFragment.Length > 0)
            {
                parts.Add(new UrlPart(PartType.Refference, Unescape(strFragment)));
            }

            return parts;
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
