// Replacement of the maker's WelmeLio framework (not served): written from the project's callers.
using System;
using System.Text;
using WelmeLio.Core.WEB.Common;
using WelmeLio.Core.WEB.Markup.HTML.Constant;
using WelmeLio.Core.WEB.Markup.HTML.Elements;
using WelmeLio.Core.WEB.Markup.HTML.Interface;
using WelmeLio.Core.WEBEngine.Versions.SiteIterator.Interfaces;

namespace WelmeLio.Core.WEBEngine.Versions.SiteIterator.Extras
{
    /// <summary>
    /// An HTML processor that finds the links of a page (anchors, areas, frames, refresh redirects, and the resources
    /// it loads: images, scripts, style sheets), makes them absolute against the page (or its &lt;base&gt;), and hands
    /// each one the filter accepts to the link processor. Also records the page's canonical address.
    /// </summary>
    public class LinkCapture : IHTMLProcessor, ILinkSource
    {
        private readonly string _strPageUrl;
        private readonly ILinkProcessor _linkProcessor;
        private readonly Func<string, bool> _funcFilter;
        private readonly HTMLTextDecoder _textDecoder = new HTMLTextDecoder();

        private Uri _baseUri;
        private string _strAnchorHref;
        private StringBuilder _sbAnchorText;

        public LinkCapture(string strPageUrl, ILinkProcessor linkProcessor, Func<string, bool> funcFilter)
        {
            _strPageUrl = strPageUrl ?? string.Empty;
            _linkProcessor = linkProcessor;
            _funcFilter = funcFilter;
            Uri.TryCreate(_strPageUrl, UriKind.Absolute, out _baseUri);
        }

        public string HostPage => _strPageUrl;

        /// <summary>The address in &lt;link rel="canonical"&gt;, made absolute; null when the page declares none.</summary>
        public string CanonicalURL { get; private set; }

        /// <summary>Links handed to the link processor.</summary>
        public int LinkCount { get; private set; }

        public void OnBegin(IHTMLParser htmlParser)
        {
            _strAnchorHref = null;
            _sbAnchorText = null;
        }

        public void OnOpenTag(IHTMLParser htmlParser, HTMLElementOpen elementOpen, bool bSingle)
        {
            switch (elementOpen.NameID)
            {
                case TagID.Base:
                    string strBase = elementOpen.ParsedParameters["href"];
                    if (!string.IsNullOrWhiteSpace(strBase) && Uri.TryCreate(_baseUri, strBase.Trim(), out Uri baseUri))
                    {
                        _baseUri = baseUri;
                    }
                    break;

                case TagID.A:
                    FlushAnchor();
                    _strAnchorHref = elementOpen.ParsedParameters["href"];
                    _sbAnchorText = new StringBuilder();
                    if (bSingle || _strAnchorHref == null)
                    {
                        FlushAnchor();
                    }
                    break;

                case TagID.Area:
                    Emit(elementOpen.ParsedParameters["href"], elementOpen.ParsedParameters["alt"], false);
                    break;

                case TagID.Frame:
                case TagID.IFrame:
                    Emit(elementOpen.ParsedParameters["src"], elementOpen.ParsedParameters["title"], false);
                    break;

                case TagID.Img:
                    Emit(elementOpen.ParsedParameters["src"], elementOpen.ParsedParameters["alt"], true);
                    break;

                case TagID.Script:
                case TagID.Embed:
                case TagID.Source:
                case TagID.Audio:
                case TagID.Video:
                    Emit(elementOpen.ParsedParameters["src"], null, true);
                    break;

                case TagID.Link:
                    OnLinkElement(elementOpen);
                    break;

                case TagID.Meta:
                    OnMetaElement(elementOpen);
                    break;
            }
        }

        public void OnTextBlock(IHTMLParser htmlParser, HTMLElementText elementText)
        {
            if (_sbAnchorText != null && !string.IsNullOrEmpty(elementText.Content))
            {
                if (_sbAnchorText.Length > 0)
                {
                    _sbAnchorText.Append(' ');
                }

                _sbAnchorText.Append(elementText.Content.Trim());
            }
        }

        public void OnCloseTag(IHTMLParser htmlParser, HTMLElementClose elementClose)
        {
            if (elementClose.NameID == TagID.A)
            {
                FlushAnchor();
            }
        }

        public void OnDirective(IHTMLParser htmlParser, HTMLElementText elementText)
        {
        }

        public void OnComment(IHTMLParser htmlParser, HTMLElementText elementText)
        {
        }

        public void OnEnd(IHTMLParser htmlParser)
        {
            FlushAnchor();
        }

        // ==================== Internals ==================== //

        private void OnLinkElement(HTMLElementOpen elementOpen)
        {
            string strRel = (elementOpen.ParsedParameters["rel"] ?? string.Empty).ToLowerInvariant();
            string strHref = elementOpen.ParsedParameters["href"];

            if (strRel.Contains("canonical"))
            {
                string strCanonical = Resolve(strHref);
                if (strCanonical != null)
                {
                    CanonicalURL = strCanonical;
                }
                return;
            }

            if (strRel.Contains("stylesheet") || strRel.Contains("icon"))
            {
                Emit(strHref, elementOpen.ParsedParameters["title"], true);
            }
            else if (strRel.Contains("alternate") || strRel.Contains("next") || strRel.Contains("prev"))
            {
                Emit(strHref, elementOpen.ParsedParameters["title"], false);
            }
        }

        private void OnMetaElement(HTMLElementOpen elementOpen)
        {
            if (!string.Equals(elementOpen.ParsedParameters["http-equiv"], "refresh", StringComparison.OrdinalIgnoreCase))
            {
                return;
            }

            string strContent = elementOpen.ParsedParameters["content"] ?? string.Empty;
            int iUrl = strContent.IndexOf("url", StringComparison.OrdinalIgnoreCase);
            if (iUrl < 0)
            {
                return;
            }

            string strTarget = strContent.Substring(iUrl + 3).TrimStart(' ', '=').Trim().Trim('"', '\'');
            Emit(strTarget, null, false);
        }

        private void FlushAnchor()
        {
            if (_strAnchorHref != null)
            {
                string strName = _sbAnchorText == null ? null : _textDecoder.Decode(_sbAnchorText.ToString()).Trim();
                Emit(_strAnchorHref, strName, false);
            }

            _strAnchorHref = null;
            _sbAnchorText = null;
        }

        private void Emit(string strHref, string strName, bool bResource)
        {
            if (_linkProcessor == null || string.IsNullOrWhiteSpace(strHref))
            {
                return;
            }

            string strRaw = _textDecoder.Decode(strHref.Trim());
            if (_funcFilter != null && !_funcFilter(strRaw))
            {
                return;
            }

            string strAbsolute = Resolve(strRaw);
            if (strAbsolute == null)
            {
                return;
            }

            LinkCount++;
            _linkProcessor.ProcessLink(this, new WebLink(strAbsolute, strName, _strPageUrl, bResource));
        }

        private string Resolve(string strHref)
        {
            if (string.IsNullOrWhiteSpace(strHref))
            {
                return null;
            }

            Uri uri;
            if (_baseUri != null)
            {
                if (!Uri.TryCreate(_baseUri, strHref.Trim(), out uri))
                {
                    return null;
                }
            }
            else if (!Uri.TryCreate(strHref.Trim(), UriKind.Absolute, out uri))
            {
                return null;
            }

            if (!string.IsNullOrEmpty(uri.Fragment))
            {
                uri = new UriBuilder(uri) { Fragment = string.Empty }.Uri;
            }

            return uri.AbsoluteUri;
        }
    }
}
