// Replacement of the maker's WelmeLio framework (not served): written from the project's callers.
using System;
using System.Collections;
using System.Collections.Generic;
using WelmeLio.Core.WEB.Common.MIMETypes;

namespace WelmeLio.Core.WEB.Markup.HTML.Extraction.Model
{
    /// <summary>A link found in a page: the address as written, the resolved address, its media type and the names it was shown with.</summary>
    public class Link
    {
        private List<string> _listNames;

        public Link(string strPageURL, string strFullURL, MIMEType mimeType)
        {
            PageURL = strPageURL ?? string.Empty;
            FullURL = string.IsNullOrEmpty(strFullURL) ? PageURL : strFullURL;
            MIMEType = mimeType;
        }

        /// <summary>The address as written in the page.</summary>
        public string PageURL { get; }

        /// <summary>The absolute address.</summary>
        public string FullURL { get; }

        /// <summary>The media type the page or the file extension gives; null when unknown.</summary>
        public MIMEType MIMEType { get; set; }

        /// <summary>True for a link to a resource the page uses (image, script, style ...) rather than an anchor.</summary>
        public bool IsResource { get; set; }

        public bool HaveNames => _listNames != null && _listNames.Count > 0;

        /// <summary>The first name the link was shown with; empty when none.</summary>
        public string Name => HaveNames ? _listNames[0] : string.Empty;

        public IReadOnlyList<string> Names => (IReadOnlyList<string>)_listNames ?? Array.Empty<string>();

        /// <summary>Adds a name (blank and repeated names are skipped); returns the link for chaining.</summary>
        public Link AddName(string strName)
        {
            if (string.IsNullOrWhiteSpace(strName)) return this;

            string strTrimmed = strName.Trim();
            _listNames ??= new List<string>();
            if (!_listNames.Contains(strTrimmed)) _listNames.Add(strTrimmed);
            return this;
        }

        public override string ToString() => FullURL;
    }

    /// <summary>Links in the order found, one per absolute address (case-sensitive).</summary>
    public class LinkCollection : IEnumerable<Link>
    {
        private readonly List<Link> _listLinks = new List<Link>();
        private readonly Dictionary<string, Link> _dictByURL = new Dictionary<string, Link>(StringComparer.Ordinal);

        public int Count => _listLinks.Count;

        public Link this[int iIndex] => _listLinks[iIndex];

        /// <summary>The link of an absolute address, or null.</summary>
        public Link this[string strFullURL] => strFullURL != null && _dictByURL.TryGetValue(strFullURL, out Link link) ? link : null;

        /// <summary>Adds a link, or returns the one already held for the same absolute address (taking its type if it had none).</summary>
        public Link Add(string strPageURL, string strFullURL, MIMEType mimeType)
        {
            string strKey = string.IsNullOrEmpty(strFullURL) ? strPageURL ?? string.Empty : strFullURL;
            if (_dictByURL.TryGetValue(strKey, out Link linkFound))
            {
                if (linkFound.MIMEType == null) linkFound.MIMEType = mimeType;
                return linkFound;
            }

            Link link = new Link(strPageURL, strKey, mimeType);
            _listLinks.Add(link);
            _dictByURL[strKey] = link;
            return link;
        }

        public bool Contains(string strFullURL) => strFullURL != null && _dictByURL.ContainsKey(strFullURL);

        public void Clear()
        {
            _listLinks.Clear();
            _dictByURL.Clear();
        }

        public IEnumerator<Link> GetEnumerator() => _listLinks.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
