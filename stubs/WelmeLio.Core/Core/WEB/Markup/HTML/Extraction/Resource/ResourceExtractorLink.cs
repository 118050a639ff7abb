// Replacement of the maker's WelmeLio framework (not served): written from the project's callers.
using System;
using System.Text;
using WelmeLio.Core.WEB.Common;
using WelmeLio.Core.WEB.Common.MIMETypes;
using WelmeLio.Core.WEB.Markup.HTML.Constant;
using WelmeLio.Core.WEB.Markup.HTML.Elements;
using WelmeLio.Core.WEB.Markup.HTML.Extraction.Model;
using WelmeLio.Core.WEB.Markup.HTML.Interface;

namespace WelmeLio.Core.WEB.Markup.HTML.Extraction.Resource
{
    /// <summary>
    /// Collects the links of a page, resolved against BaseAddress (or the page's &lt;base href&gt;): anchors with the text
    /// they show, and unless bAnchorsOnly the resources the page uses (images, scripts, styles, frames, media).
    /// The filter (e.g. URLHelper.FilterSpecialLink) gets each address as written and keeps it when it answers true;
    /// the media type comes from the tag's type attribute or from the file map by extension.
    /// </summary>
    public class ResourceExtractorLink : IHTMLProcessor
    {
        private readonly MIMETypeFileMap _mimeTypeFileMap;
        private readonly bool _bAnchorsOnly;
        private readonly Func<string, bool> _funcFilter;
        private readonly HTMLTextDecoder _textDecoder = new HTMLTextDecoder();
        private readonly StringBuilder _sbAnchorText = new StringBuilder();

        private LinkCollection _links = new LinkCollection();
        private Link _linkAnchor;
        private string _strAnchorAlt;
        private string _strBaseOverride;

        public ResourceExtractorLink(MIMETypeFileMap mimeTypeFileMap, Func<string, bool> funcFilter) : this(mimeTypeFileMap, false, funcFilter)
        {
        }

        public ResourceExtractorLink(MIMETypeFileMap mimeTypeFileMap, bool bAnchorsOnly, Func<string, bool> funcFilter)
        {
            _mimeTypeFileMap = mimeTypeFileMap ?? MIMETypeHelper.DefaultMap;
            _bAnchorsOnly = bAnchorsOnly;
            _funcFilter = funcFilter;
        }

        /// <summary>The address of the page, which relative links are resolved against.</summary>
        public string BaseAddress { get; set; }

        public LinkCollection Links => _links;

        public bool HaveLinks => _links.Count > 0;

        /// <summary>Starts a new collection (the previous one stays with whoever took it).</summary>
        public void ResetLinks()
        {
            _links = new LinkCollection();
        }

        public void OnBegin(IHTMLParser htmlParser)
        {
            _strBaseOverride = null;
            _linkAnchor = null;
            _sbAnchorText.Length = 0;
        }

        public void OnOpenTag(IHTMLParser htmlParser, HTMLElementOpen elementOpen, bool bSingle)
        {
            switch (elementOpen.NameID)
            {
                case TagID.Base:
                    string strBase = _textDecoder.Decode(elementOpen.ParsedParameters["href"]);
                    if (!string.IsNullOrWhiteSpace(strBase)) _strBaseOverride = URLHelper.MakeFullResourceURL(BaseAddress, strBase, true);
                    return;

                case TagID.A:
                case TagID.Area:
                    Link linkAnchor = AddLink(elementOpen.ParsedParameters["href"], elementOpen.ParsedParameters["type"], false);
                    linkAnchor?.AddName(Clean(elementOpen.ParsedParameters["title"]));
                    if (elementOpen.NameID == TagID.A && !bSingle)
                    {
                        _linkAnchor = linkAnchor;
                        _strAnchorAlt = null;
                        _sbAnchorText.Length = 0;
                    }
                    else if (elementOpen.NameID == TagID.Area)
                    {
                        linkAnchor?.AddName(Clean(elementOpen.ParsedParameters["alt"]));
                    }
                    return;

                case TagID.Img:
                    if (_linkAnchor != null && _strAnchorAlt == null) _strAnchorAlt = Clean(elementOpen.ParsedParameters["alt"]);
                    break;
            }

            if (_bAnchorsOnly) return;

            switch (elementOpen.NameID)
            {
                case TagID.Link:
                    AddLink(elementOpen.ParsedParameters["href"], elementOpen.ParsedParameters["type"], true)?.AddName(Clean(elementOpen.ParsedParameters["title"]));
                    break;
                case TagID.Img:
                    AddLink(elementOpen.ParsedParameters["src"], null, true)?.AddName(Clean(elementOpen.ParsedParameters["alt"]));
                    break;
                case TagID.Script:
                case TagID.IFrame:
                case TagID.Frame:
                case TagID.Embed:
                case TagID.Source:
                case TagID.Track:
                case TagID.Audio:
                case TagID.Video:
                case TagID.Input:
                    AddLink(elementOpen.ParsedParameters["src"], elementOpen.ParsedParameters["type"], true);
                    break;
                case TagID.Object:
                    AddLink(elementOpen.ParsedParameters["data"], elementOpen.ParsedParameters["type"], true);
                    break;
            }
        }

        public void OnTextBlock(IHTMLParser htmlParser, HTMLElementText elementText)
        {
            if (_linkAnchor != null) _sbAnchorText.Append(elementText.Content);
        }

        public void OnCloseTag(IHTMLParser htmlParser, HTMLElementClose elementClose)
        {
            if (elementClose.NameID != TagID.A || _linkAnchor == null) return;

            string strName = Clean(_sbAnchorText.ToString());
            _linkAnchor.AddName(string.IsNullOrEmpty(strName) ? _strAnchorAlt : strName);
            _linkAnchor = null;
            _sbAnchorText.Length = 0;
        }

        public void OnDirective(IHTMLParser htmlParser, HTMLElementText elementText)
        {
        }

        public void OnComment(IHTMLParser htmlParser, HTMLElementText elementText)
        {
        }

        public void OnEnd(IHTMLParser htmlParser)
        {
            OnCloseTag(htmlParser, new HTMLElementClose(TagID.A));
        }

        private Link AddLink(string strAttribute, string strType, bool bResource)
        {
            string strLink = _textDecoder.Decode(strAttribute)?.Trim();
            if (string.IsNullOrEmpty(strLink)) return null;
            if (_funcFilter != null && !_funcFilter(strLink)) return null;

            string strFull = URLHelper.MakeFullResourceURL(_strBaseOverride ?? BaseAddress, strLink, true);
            if (!Uri.TryCreate(strFull, UriKind.Absolute, out _)) return null;

            MIMEType mimeType = string.IsNullOrWhiteSpace(strType) ? _mimeTypeFileMap.FromFileName(strFull) : MIMEType.Parse(strType);
            bool bNew = !_links.Contains(strFull);
            Link link = _links.Add(strLink, strFull, mimeType);
            if (bNew) link.IsResource = bResource;
            else if (!bResource) link.IsResource = false;
            return link;
        }

        private string Clean(string strText)
        {
            if (string.IsNullOrEmpty(strText)) return null;

            string strDecoded = _textDecoder.Decode(strText);
            StringBuilder sbOut = new StringBuilder(strDecoded.Length);
            bool bSpace = false;
            foreach (char chValue in strDecoded)
            {
                if (char.IsWhiteSpace(chValue))
                {
                    bSpace = sbOut.Length > 0;
                    continue;
                }
                if (bSpace) sbOut.Append(' ');
                bSpace = false;
                sbOut.Append(chValue);
            }
            return sbOut.ToString();
        }
    }
}
