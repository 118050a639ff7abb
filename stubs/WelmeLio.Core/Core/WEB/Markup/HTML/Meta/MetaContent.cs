// Replacement of the maker's WelmeLio framework (not served): written from the project's callers.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using WelmeLio.Core.WEB.Common;
using WelmeLio.Core.WEB.Markup.HTML.Constant;
using WelmeLio.Core.WEB.Markup.HTML.Document;
using WelmeLio.Core.WEB.Markup.HTML.Elements;
using WelmeLio.Core.WEB.Markup.HTML.Interface;

namespace WelmeLio.Core.WEB.Markup.HTML.Meta
{
    /// <summary>Measures of an element's content, gathered while parsing by MetaContentTagCount and MetaContentSize.</summary>
    public class MetaContentData
    {
        private static readonly ConditionalWeakTable<HTMLElementOpen, MetaContentData> _tableData = new ConditionalWeakTable<HTMLElementOpen, MetaContentData>();

        /// <summary>Elements inside the element.</summary>
        public int TagCount { get; set; }

        /// <summary>Anchors inside the element.</summary>
        public int LinkCount { get; set; }

        /// <summary>Paragraphs inside the element.</summary>
        public int ParagraphCount { get; set; }

        /// <summary>Characters of visible text inside the element (whitespace runs count once).</summary>
        public int TextSize { get; set; }

        /// <summary>Characters of that text that are inside anchors.</summary>
        public int LinkTextSize { get; set; }

        /// <summary>Commas in the text, a sign of prose.</summary>
        public int CommaCount { get; set; }

        /// <summary>Share of the text that is link text, 0 to 1.</summary>
        public double LinkDensity => TextSize == 0 ? 0 : (double)LinkTextSize / TextSize;

        /// <summary>The measures of an element, made on first use.</summary>
        public static MetaContentData Of(HTMLElementOpen elementOpen) => _tableData.GetValue(elementOpen, _ => new MetaContentData());

        /// <summary>The measures of an element, or null when none were gathered.</summary>
        public static MetaContentData Find(HTMLElementOpen elementOpen)
        {
            return elementOpen != null && _tableData.TryGetValue(elementOpen, out MetaContentData data) ? data : null;
        }

        internal static bool IsHidden(HTMLTagStack tagStack)
        {
            foreach (HTMLElementOpen elementOpen in tagStack)
            {
                switch (elementOpen.NameID)
                {
                    case TagID.Script:
                    case TagID.Style:
                    case TagID.NoScript:
                    case TagID.Template:
                    case TagID.Head:
                    case TagID.Title:
                    case TagID.Svg:
                        return true;
                }
            }
            return false;
        }
    }

    /// <summary>Counts, for every open element, the elements, anchors and paragraphs opened inside it.</summary>
    public class MetaContentTagCount : IHTMLProcessor
    {
        public void OnBegin(IHTMLParser htmlParser)
        {
        }

        public void OnOpenTag(IHTMLParser htmlParser, HTMLElementOpen elementOpen, bool bSingle)
        {
            foreach (HTMLElementOpen elementOuter in htmlParser.TagStack)
            {
                if (ReferenceEquals(elementOuter, elementOpen)) continue;

                MetaContentData data = MetaContentData.Of(elementOuter);
                data.TagCount++;
                if (elementOpen.NameID == TagID.A) data.LinkCount++;
                if (elementOpen.NameID == TagID.P) data.ParagraphCount++;
            }
        }

        public void OnTextBlock(IHTMLParser htmlParser, HTMLElementText elementText)
        {
        }

        public void OnCloseTag(IHTMLParser htmlParser, HTMLElementClose elementClose)
        {
        }

        public void OnDirective(IHTMLParser htmlParser, HTMLElementText elementText)
        {
        }

        public void OnComment(IHTMLParser htmlParser, HTMLElementText elementText)
        {
        }

        public void OnEnd(IHTMLParser htmlParser)
        {
        }
    }

    /// <summary>Adds the visible text of each text block to every open element: its size, the part inside anchors, its commas.</summary>
    public class MetaContentSize : IHTMLProcessor
    {
        private readonly HTMLTextDecoder _textDecoder = new HTMLTextDecoder();

        public void OnBegin(IHTMLParser htmlParser)
        {
        }

        public void OnOpenTag(IHTMLParser htmlParser, HTMLElementOpen elementOpen, bool bSingle)
        {
        }

        public void OnTextBlock(IHTMLParser htmlParser, HTMLElementText elementText)
        {
            HTMLTagStack tagStack = htmlParser.TagStack;
            if (tagStack.Count == 0 || MetaContentData.IsHidden(tagStack)) return;

            string strText = _textDecoder.Decode(elementText.Content);
            int iSize = 0;
            int iCommas = 0;
            bool bSpace = true;
            foreach (char chValue in strText)
            {
                if (char.IsWhiteSpace(chValue))
                {
                    if (!bSpace) iSize++;
                    bSpace = true;
                    continue;
                }
                bSpace = false;
                iSize++;
                if (chValue == ',') iCommas++;
            }
            if (iSize == 0) return;

            bool bInLink = tagStack.Contains(TagID.A);
            foreach (HTMLElementOpen elementOpen in tagStack)
            {
                MetaContentData data = MetaContentData.Of(elementOpen);
                data.TextSize += iSize;
                data.CommaCount += iCommas;
                if (bInLink) data.LinkTextSize += iSize;
            }
        }

        public void OnCloseTag(IHTMLParser htmlParser, HTMLElementClose elementClose)
        {
        }

        public void OnDirective(IHTMLParser htmlParser, HTMLElementText elementText)
        {
        }

        public void OnComment(IHTMLParser htmlParser, HTMLElementText elementText)
        {
        }

        public void OnEnd(IHTMLParser htmlParser)
        {
        }
    }

    /// <summary>
    /// Finds the main content of a page while the document builder reads it, in the manner of "readability": each
    /// paragraph-like block scores for its parent and grandparent by its length and commas; the best scoring node, weighed
    /// down by its link density, becomes HTMLDocument.ContentNode when the analyser is disposed (the body when nothing scored).
    /// Use MetaContentTagCount and MetaContentSize on the same parse for the measures.
    /// </summary>
    public class MetaContentAnalyser : IDisposable
    {
        private static readonly HashSet<TagID> _setScored = new HashSet<TagID>
        {
            TagID.P, TagID.Pre, TagID.BlockQuote, TagID.TD, TagID.LI, TagID.DD, TagID.H2, TagID.H3, TagID.Div, TagID.Section
        };

        private static readonly HashSet<TagID> _setExcluded = new HashSet<TagID>
        {
            TagID.Nav, TagID.Aside, TagID.Footer, TagID.Header, TagID.Form, TagID.Script, TagID.Style, TagID.NoScript,
            TagID.Menu, TagID.Select, TagID.Button, TagID.Template, TagID.Svg
        };

        private static readonly string[] _arrUnlikely = { "comment", "footer", "sidebar", "menu", "nav", "banner", "advert", "sponsor", "social", "share", "cookie", "popup", "related", "breadcrumb" };
        private static readonly string[] _arrLikely = { "article", "content", "main", "post", "entry", "story", "text", "body" };

        private readonly HTMLDocumentBuilder _documentBuilder;
        private readonly Dictionary<HTMLNode, double> _dictScores = new Dictionary<HTMLNode, double>(ReferenceEqualityComparer.Instance);
        private bool _bDisposed;

        public MetaContentAnalyser(HTMLDocumentBuilder documentBuilder)
        {
            _documentBuilder = documentBuilder ?? throw new ArgumentNullException(nameof(documentBuilder));
            _documentBuilder.NodeClosed += OnNodeClosed;
        }

        /// <summary>Picks the content node from the scores so far and stops listening.</summary>
        public void Dispose()
        {
            if (_bDisposed) return;
            _bDisposed = true;

            _documentBuilder.NodeClosed -= OnNodeClosed;
            _documentBuilder.Document.ContentNode = PickBest() ?? _documentBuilder.Document.Body ?? _documentBuilder.Document.Root;
            _dictScores.Clear();
        }

        private void OnNodeClosed(HTMLNode node)
        {
            if (!_setScored.Contains(node.NameID) || IsExcluded(node)) return;

            MetaContentData data = MetaContentData.Find(node.Element);
            if (data == null) return;

            int iOwnText = data.TextSize - data.LinkTextSize;
            if (iOwnText < 25) return;
            if (node.NameID == TagID.Div && data.ParagraphCount > 0) return;

            double dScore = 1 + data.CommaCount + Math.Min(iOwnText / 100.0, 3.0);

            HTMLNode nodeParent = node.Parent;
            if (nodeParent?.NodeType == HTMLNodeType.Element) AddScore(nodeParent, dScore);

            HTMLNode nodeGrandParent = nodeParent?.Parent;
            if (nodeGrandParent?.NodeType == HTMLNodeType.Element) AddScore(nodeGrandParent, dScore / 2);
        }

        private void AddScore(HTMLNode node, double dScore)
        {
            if (!_dictScores.TryGetValue(node, out double dCurrent)) dCurrent = InitialScore(node);
            _dictScores[node] = dCurrent + dScore;
        }

        private HTMLNode PickBest()
        {
            HTMLNode nodeBest = null;
            double dBest = double.MinValue;
            foreach (KeyValuePair<HTMLNode, double> pair in _dictScores)
            {
                if (IsExcluded(pair.Key)) continue;

                MetaContentData data = MetaContentData.Find(pair.Key.Element);
                double dScore = pair.Value * (1 - (data?.LinkDensity ?? 0));
                if (dScore > dBest)
                {
                    dBest = dScore;
                    nodeBest = pair.Key;
                }
            }
            return nodeBest;
        }

        private static double InitialScore(HTMLNode node)
        {
            double dScore;
            switch (node.NameID)
            {
                case TagID.Article:
                case TagID.Main:
                    dScore = 10;
                    break;
                case TagID.Div:
                case TagID.Section:
                    dScore = 5;
                    break;
                case TagID.Pre:
                case TagID.TD:
                case TagID.BlockQuote:
                    dScore = 3;
                    break;
                case TagID.OL:
                case TagID.UL:
                case TagID.DL:
                case TagID.DD:
                case TagID.DT:
                case TagID.LI:
                case TagID.Form:
                    dScore = -3;
                    break;
                case TagID.H1:
                case TagID.H2:
                case TagID.H3:
                case TagID.H4:
                case TagID.H5:
                case TagID.H6:
                case TagID.TH:
                    dScore = -5;
                    break;
                default:
                    dScore = 0;
                    break;
            }

            string strNames = ((node.Element.ParsedParameters["class"] ?? string.Empty) + " " + (node.Element.ParsedParameters["id"] ?? string.Empty)).ToLowerInvariant();
            foreach (string strLikely in _arrLikely)
            {
                if (strNames.Contains(strLikely))
                {
                    dScore += 25;
                    break;
                }
            }
            foreach (string strUnlikely in _arrUnlikely)
            {
                if (strNames.Contains(strUnlikely))
                {
                    dScore -= 25;
                    break;
                }
            }
            return dScore;
        }

        private static bool IsExcluded(HTMLNode node)
        {
            for (HTMLNode nodeScan = node; nodeScan != null && nodeScan.NodeType == HTMLNodeType.Element; nodeScan = nodeScan.Parent)
            {
                if (_setExcluded.Contains(nodeScan.NameID)) return true;
            }
            return false;
        }
    }
}
