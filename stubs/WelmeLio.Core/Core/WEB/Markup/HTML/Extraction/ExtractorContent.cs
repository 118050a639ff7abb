// Replacement of the maker's WelmeLio framework (not served): written from the project's callers.
using System;
using System.Collections.Generic;
using WelmeLio.Core.WEB.Markup.HTML.Constant;
using WelmeLio.Core.WEB.Markup.HTML.Document;
using WelmeLio.Core.WEB.Markup.HTML.Document.Navigation;
using WelmeLio.Core.WEB.Markup.HTML.Elements;
using WelmeLio.Core.WEB.Markup.HTML.Interface;

namespace WelmeLio.Core.WEB.Markup.HTML.Extraction
{
    /// <summary>
    /// Passes on only the main content of a page: when fed by an HTMLNodeIterator, the markup inside the document's
    /// ContentNode (the body when none was found); from any other parser, the body. Scripts, styles, forms, navigation,
    /// frames and plug-ins inside it are left out with their content.
    /// </summary>
    public class ExtractorContent : IHTMLProcessor
    {
        private static readonly HashSet<TagID> _setSkipped = new HashSet<TagID>
        {
            TagID.Script, TagID.Style, TagID.NoScript, TagID.Template, TagID.Form, TagID.Nav, TagID.Button, TagID.Input,
            TagID.Select, TagID.TextArea, TagID.IFrame, TagID.Frame, TagID.FrameSet, TagID.NoFrames, TagID.Object, TagID.Embed,
            TagID.Applet, TagID.Link, TagID.Meta, TagID.Base, TagID.Head, TagID.Title, TagID.Dialog, TagID.Svg, TagID.Canvas
        };

        private readonly IHTMLProcessor _htmlProcessor;
        private HTMLNodeIterator _nodeIterator;
        private HTMLNode _nodeContent;
        private int _iSkipping;
        private int _iBodyDepth;

        public ExtractorContent(IHTMLProcessor htmlProcessor)
        {
            _htmlProcessor = htmlProcessor ?? throw new ArgumentNullException(nameof(htmlProcessor));
        }

        public void OnBegin(IHTMLParser htmlParser)
        {
            _nodeIterator = htmlParser as HTMLNodeIterator;
            _nodeContent = _nodeIterator == null ? null : _nodeIterator.Document.ContentNode ?? _nodeIterator.Document.Body ?? _nodeIterator.Document.Root;
            _iSkipping = 0;
            _iBodyDepth = 0;
            _htmlProcessor.OnBegin(htmlParser);
        }

        public void OnOpenTag(IHTMLParser htmlParser, HTMLElementOpen elementOpen, bool bSingle)
        {
            if (_nodeIterator == null && elementOpen.NameID == TagID.Body && !bSingle)
            {
                _iBodyDepth++;
                return;
            }
            if (!InContent(false)) return;

            bool bContainer = !bSingle && !elementOpen.IsVoid;
            if (_iSkipping > 0 || _setSkipped.Contains(elementOpen.NameID))
            {
                if (bContainer) _iSkipping++;
                return;
            }

            _htmlProcessor.OnOpenTag(htmlParser, elementOpen, bSingle);
        }

        public void OnTextBlock(IHTMLParser htmlParser, HTMLElementText elementText)
        {
            if (_iSkipping > 0 || !InContent(true)) return;
            _htmlProcessor.OnTextBlock(htmlParser, elementText);
        }

        public void OnCloseTag(IHTMLParser htmlParser, HTMLElementClose elementClose)
        {
            if (_nodeIterator == null && elementClose.NameID == TagID.Body)
            {
                if (_iBodyDepth > 0) _iBodyDepth--;
                return;
            }
            if (!InContent(false)) return;

            if (_iSkipping > 0)
            {
                _iSkipping--;
                return;
            }
            if (_setSkipped.Contains(elementClose.NameID)) return;

            _htmlProcessor.OnCloseTag(htmlParser, elementClose);
        }

        public void OnDirective(IHTMLParser htmlParser, HTMLElementText elementText)
        {
        }

        public void OnComment(IHTMLParser htmlParser, HTMLElementText elementText)
        {
            if (_iSkipping > 0 || !InContent(true)) return;
            _htmlProcessor.OnComment(htmlParser, elementText);
        }

        public void OnEnd(IHTMLParser htmlParser)
        {
            _htmlProcessor.OnEnd(htmlParser);
            _nodeIterator = null;
            _nodeContent = null;
        }

        /// <summary>True when the markup being played lies inside the content node (for elements: strictly inside it).</summary>
        private bool InContent(bool bText)
        {
            if (_nodeIterator == null) return _iBodyDepth > 0;

            HTMLNode nodeCurrent = _nodeIterator.CurrentNode;
            if (nodeCurrent == null || _nodeContent == null) return false;
            if (ReferenceEquals(nodeCurrent, _nodeContent)) return bText || _nodeContent.NodeType == HTMLNodeType.Root;
            return nodeCurrent.IsWithin(_nodeContent);
        }
    }
}
