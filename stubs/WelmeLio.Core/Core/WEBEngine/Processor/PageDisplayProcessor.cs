// Replacement of the maker's WelmeLio framework (not served): written from the project's callers.
using System;
using System.Collections.Generic;
using System.Linq;
using WelmeLio.Core.WEB.Markup.HTML.Constant;
using WelmeLio.Core.WEB.Markup.HTML.Elements;
using WelmeLio.Core.WEB.Markup.HTML.Interface;

namespace WelmeLio.Core.WEBEngine.Processor
{
    /// <summary>
    /// Readies page markup for showing outside its site, passing it on to the next processor: addresses (href, src,
    /// srcset, poster, background, action) become absolute against <see cref="BaseAddress"/>; scripts, frames, plug-ins,
    /// &lt;base&gt;, refresh redirects, event handlers, javascript: links and comments are dropped. With
    /// <c>bExternalLinks</c> anchors open in a new window (target="_blank").
    /// </summary>
    public class PageDisplayProcessor : IHTMLProcessor
    {
        private static readonly HashSet<TagID> SkippedWithContent = new HashSet<TagID>
        {
            TagID.Script, TagID.NoScript, TagID.IFrame, TagID.Frame, TagID.FrameSet, TagID.NoFrames,
            TagID.Object, TagID.Embed, TagID.Applet, TagID.Template
        };

        private static readonly HashSet<TagID> SkippedAlone = new HashSet<TagID>
        {
            TagID.Base, TagID.Param
        };

        private static readonly string[] UrlAttributes = { "href", "src", "poster", "background", "action", "cite", "longdesc", "data" };

        private readonly bool _bExternalLinks;
        private readonly IHTMLProcessor _htmlProcessor;
        private readonly Stack<TagID> _stackSkipping = new Stack<TagID>();

        private Uri _baseUri;
        private string _strBaseAddress;

        public PageDisplayProcessor(bool bExternalLinks, IHTMLProcessor htmlProcessor)
        {
            _bExternalLinks = bExternalLinks;
            _htmlProcessor = htmlProcessor ?? throw new ArgumentNullException(nameof(htmlProcessor));
        }

        /// <summary>The address relative links are resolved against (the page's address); may change between snippets.</summary>
        public string BaseAddress
        {
            get { return _strBaseAddress; }
            set
            {
                _strBaseAddress = value;
                _baseUri = Uri.TryCreate(value ?? string.Empty, UriKind.Absolute, out Uri uri) ? uri : null;
            }
        }

        public void OnBegin(IHTMLParser htmlParser)
        {
            _stackSkipping.Clear();
            _htmlProcessor.OnBegin(htmlParser);
        }

        public void OnOpenTag(IHTMLParser htmlParser, HTMLElementOpen elementOpen, bool bSingle)
        {
            if (_stackSkipping.Count > 0)
            {
                if (!bSingle && !elementOpen.IsVoid && SkippedWithContent.Contains(elementOpen.NameID))
                {
                    _stackSkipping.Push(elementOpen.NameID);
                }
                return;
            }

            if (SkippedWithContent.Contains(elementOpen.NameID))
            {
                if (!bSingle && !elementOpen.IsVoid)
                {
                    _stackSkipping.Push(elementOpen.NameID);
                }
                return;
            }

            if (SkippedAlone.Contains(elementOpen.NameID) || IsRefresh(elementOpen))
            {
                return;
            }

            _htmlProcessor.OnOpenTag(htmlParser, Rewrite(elementOpen), bSingle);
        }

        public void OnTextBlock(IHTMLParser htmlParser, HTMLElementText elementText)
        {
            if (_stackSkipping.Count == 0)
            {
                _htmlProcessor.OnTextBlock(htmlParser, elementText);
            }
        }

        public void OnCloseTag(IHTMLParser htmlParser, HTMLElementClose elementClose)
        {
            if (_stackSkipping.Count > 0)
            {
                if (_stackSkipping.Contains(elementClose.NameID))
                {
                    while (_stackSkipping.Count > 0 && _stackSkipping.Pop() != elementClose.NameID)
                    {
                    }
                }
                return;
            }

            if (SkippedWithContent.Contains(elementClose.NameID) || SkippedAlone.Contains(elementClose.NameID))
            {
                return;
            }

            _htmlProcessor.OnCloseTag(htmlParser, elementClose);
        }

        public void OnDirective(IHTMLParser htmlParser, HTMLElementText elementText)
        {
            if (_stackSkipping.Count == 0)
            {
                _htmlProcessor.OnDirective(htmlParser, elementText);
            }
        }

        public void OnComment(IHTMLParser htmlParser, HTMLElementText elementText)
        {
            // Comments (and conditional comments with their scripts) are not shown.
        }

        public void OnEnd(IHTMLParser htmlParser)
        {
            _stackSkipping.Clear();
            _htmlProcessor.OnEnd(htmlParser);
        }

        // ==================== Internals ==================== //

        private static bool IsRefresh(HTMLElementOpen elementOpen)
        {
            return elementOpen.NameID == TagID.Meta &&
                   string.Equals(elementOpen.ParsedParameters["http-equiv"], "refresh", StringComparison.OrdinalIgnoreCase);
        }

        private HTMLElementOpen Rewrite(HTMLElementOpen elementOpen)
        {
            if (!elementOpen.HasParameters && !(_bExternalLinks && elementOpen.NameID == TagID.A))
            {
                return elementOpen;
            }

            // The parser hands the same element to every processor: change a copy.
            HTMLElementOpen elementCopy = elementOpen.Clone();

            foreach (string strName in elementOpen.ParsedParameters.Names.ToList())
            {
                string strValue = elementOpen.ParsedParameters[strName] ?? string.Empty;

                if (strName.StartsWith("on", StringComparison.OrdinalIgnoreCase))
                {
                    elementCopy.ParsedParameters.Remove(strName);
                }
                else if (Array.IndexOf(UrlAttributes, strName.ToLowerInvariant()) >= 0)
                {
                    if (strValue.TrimStart().StartsWith("javascript:", StringComparison.OrdinalIgnoreCase) ||
                        strValue.TrimStart().StartsWith("vbscript:", StringComparison.OrdinalIgnoreCase))
                    {
                        elementCopy.ParsedParameters.Remove(strName);
                    }
                    else
                    {
                        elementCopy.ParsedParameters.SetValue(strName, MakeAbsolute(strValue));
                    }
                }
                else if (string.Equals(strName, "srcset", StringComparison.OrdinalIgnoreCase))
                {
                    elementCopy.ParsedParameters.SetValue(strName, RewriteSrcSet(strValue));
                }
            }

            if (_bExternalLinks && elementOpen.NameID == TagID.A && elementCopy.ParsedParameters["href"] != null)
            {
                elementCopy.ParsedParameters.SetValue("target", "_blank");
                elementCopy.ParsedParameters.SetValue("rel", "noopener noreferrer");
            }

            return elementCopy;
        }

        private string MakeAbsolute(string strValue)
        {
            string strTrimmed = strValue.Trim();
            if (_baseUri == null || strTrimmed.Length == 0 || strTrimmed.StartsWith("#", StringComparison.Ordinal))
            {
                return strValue;
            }

            if (strTrimmed.StartsWith("data:", StringComparison.OrdinalIgnoreCase))
            {
                return strValue;
            }

            return Uri.TryCreate(_baseUri, strTrimmed, out Uri uri) ? uri.AbsoluteUri : strValue;
        }

        private string RewriteSrcSet(string strValue)
        {
            string[] astrCandidates = strValue.Split(',');
            for (int ii = 0; ii < astrCandidates.Length; ii++)
            {
                string strCandidate = astrCandidates[ii].Trim();
                int iSpace = strCandidate.IndexOf(' ');
                string strUrl = iSpace < 0 ? strCandidate : strCandidate.Substring(0, iSpace);
                string strDescriptor = iSpace < 0 ? string.Empty : strCandidate.Substring(iSpace);
                astrCandidates[ii] = MakeAbsolute(strUrl) + strDescriptor;
            }

            return string.Join(", ", astrCandidates);
        }
    }
}
