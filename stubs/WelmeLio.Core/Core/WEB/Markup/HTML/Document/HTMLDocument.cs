// Replacement of the maker's WelmeLio framework (not served): written from the project's callers.
using System;
using System.Collections.Generic;
using WelmeLio.Core.WEB.Markup.HTML.Constant;
using WelmeLio.Core.WEB.Markup.HTML.Elements;
using WelmeLio.Core.WEB.Markup.HTML.Interface;

namespace WelmeLio.Core.WEB.Markup.HTML.Document
{
    /// <summary>What an HTMLNode holds.</summary>
    public enum HTMLNodeType
    {
        Root,
        Element,
        Text,
        Comment,
        Directive
    }

    /// <summary>A node of an HTMLDocument: an element with its children, or text, a comment or a directive.</summary>
    public class HTMLNode
    {
        private List<HTMLNode> _listChildren;

        public HTMLNode(HTMLNodeType nodeType, HTMLElementOpen elementOpen, string strContent, bool bSingle)
        {
            NodeType = nodeType;
            Element = elementOpen;
            Content = strContent;
            IsSingle = bSingle;
        }

        public HTMLNodeType NodeType { get; }

        /// <summary>The opening tag of an element node; null for other nodes.</summary>
        public HTMLElementOpen Element { get; }

        /// <summary>The source text of a text, comment or directive node.</summary>
        public string Content { get; }

        /// <summary>True for elements without content or closing tag.</summary>
        public bool IsSingle { get; }

        public TagID NameID => Element?.NameID ?? TagID.Invalid;

        public HTMLNode Parent { get; private set; }

        public IReadOnlyList<HTMLNode> Children => (IReadOnlyList<HTMLNode>)_listChildren ?? Array.Empty<HTMLNode>();

        public void AddChild(HTMLNode nodeChild)
        {
            nodeChild.Parent = this;
            (_listChildren ??= new List<HTMLNode>()).Add(nodeChild);
        }

        /// <summary>True when this node is nodeAncestor or lies inside it.</summary>
        public bool IsWithin(HTMLNode nodeAncestor)
        {
            for (HTMLNode node = this; node != null; node = node.Parent)
            {
                if (ReferenceEquals(node, nodeAncestor)) return true;
            }
            return false;
        }

        /// <summary>The first element node of that kind in this subtree (document order), or null.</summary>
        public HTMLNode Find(TagID tagID)
        {
            if (NodeType == HTMLNodeType.Element && NameID == tagID) return this;
            if (_listChildren == null) return null;
            foreach (HTMLNode nodeChild in _listChildren)
            {
                HTMLNode nodeFound = nodeChild.Find(tagID);
                if (nodeFound != null) return nodeFound;
            }
            return null;
        }

        public override string ToString() => NodeType == HTMLNodeType.Element ? "<" + Element.Name + ">" : NodeType + ": " + Content;
    }

    /// <summary>An HTML page as a tree; ContentNode marks the part holding the page's main content when an analyser found it.</summary>
    public class HTMLDocument
    {
        public HTMLDocument()
        {
            Root = new HTMLNode(HTMLNodeType.Root, null, null, false);
        }

        public HTMLNode Root { get; private set; }

        /// <summary>The node with the main content (set by MetaContentAnalyser); null when not analysed.</summary>
        public HTMLNode ContentNode { get; set; }

        /// <summary>The body element, or null.</summary>
        public HTMLNode Body => Root.Find(TagID.Body);

        public void Clear()
        {
            Root = new HTMLNode(HTMLNodeType.Root, null, null, false);
            ContentNode = null;
        }
    }

    /// <summary>
    /// Builds an HTMLDocument from the markup a parser feeds it. Nesting follows the parser's tag stack, so elements HTML
    /// ends implicitly (p, li, dt ...) end here too; NodeClosed tells of each element node when it is complete.
    /// </summary>
    public class HTMLDocumentBuilder : IHTMLProcessor
    {
        private readonly HTMLDocument _htmlDocument;
        private readonly Dictionary<HTMLElementOpen, HTMLNode> _dictNodes = new Dictionary<HTMLElementOpen, HTMLNode>(ReferenceEqualityComparer.Instance);
        private HTMLNode _nodeCurrent;

        public HTMLDocumentBuilder(HTMLDocument htmlDocument)
        {
            _htmlDocument = htmlDocument ?? throw new ArgumentNullException(nameof(htmlDocument));
            _nodeCurrent = htmlDocument.Root;
        }

        public HTMLDocument Document => _htmlDocument;

        /// <summary>Raised when an element node and all its content have been read.</summary>
        public event Action<HTMLNode> NodeClosed;

        public void OnBegin(IHTMLParser htmlParser)
        {
            _htmlDocument.Clear();
            _dictNodes.Clear();
            _nodeCurrent = _htmlDocument.Root;
        }

        public void OnOpenTag(IHTMLParser htmlParser, HTMLElementOpen elementOpen, bool bSingle)
        {
            HTMLNode nodeParent = FindParent(htmlParser, elementOpen, bSingle);
            CloseTo(nodeParent);

            HTMLNode node = new HTMLNode(HTMLNodeType.Element, elementOpen, null, bSingle);
            nodeParent.AddChild(node);

            if (bSingle)
            {
                NodeClosed?.Invoke(node);
            }
            else
            {
                _dictNodes[elementOpen] = node;
                _nodeCurrent = node;
            }
        }

        public void OnTextBlock(IHTMLParser htmlParser, HTMLElementText elementText)
        {
            SyncToParser(htmlParser);
            _nodeCurrent.AddChild(new HTMLNode(HTMLNodeType.Text, null, elementText.Content, true));
        }

        public void OnCloseTag(IHTMLParser htmlParser, HTMLElementClose elementClose)
        {
            HTMLNode node = null;
            if (elementClose.OpenTag != null) _dictNodes.TryGetValue(elementClose.OpenTag, out node);

            if (node == null)
            {
                for (HTMLNode nodeScan = _nodeCurrent; nodeScan != null && nodeScan.NodeType == HTMLNodeType.Element; nodeScan = nodeScan.Parent)
                {
                    if (string.Equals(nodeScan.Element.Name, elementClose.Name, StringComparison.OrdinalIgnoreCase))
                    {
                        node = nodeScan;
                        break;
                    }
                }
            }

            if (node == null || !_nodeCurrent.IsWithin(node)) return;

            CloseTo(node);
            _dictNodes.Remove(node.Element);
            NodeClosed?.Invoke(node);
            _nodeCurrent = node.Parent ?? _htmlDocument.Root;
        }

        public void OnDirective(IHTMLParser htmlParser, HTMLElementText elementText)
        {
            _nodeCurrent.AddChild(new HTMLNode(HTMLNodeType.Directive, null, elementText.Content, true));
        }

        public void OnComment(IHTMLParser htmlParser, HTMLElementText elementText)
        {
            SyncToParser(htmlParser);
            _nodeCurrent.AddChild(new HTMLNode(HTMLNodeType.Comment, null, elementText.Content, true));
        }

        public void OnEnd(IHTMLParser htmlParser)
        {
            CloseTo(_htmlDocument.Root);
            _dictNodes.Clear();
        }

        private HTMLNode FindParent(IHTMLParser htmlParser, HTMLElementOpen elementOpen, bool bSingle)
        {
            HTMLTagStack tagStack = htmlParser?.TagStack;
            if (tagStack == null) return _nodeCurrent;

            int iIndex = tagStack.Count - 1;
            if (!bSingle && iIndex >= 0 && ReferenceEquals(tagStack[iIndex], elementOpen)) iIndex--;

            for (; iIndex >= 0; iIndex--)
            {
                if (_dictNodes.TryGetValue(tagStack[iIndex], out HTMLNode nodeParent) && _nodeCurrent.IsWithin(nodeParent)) return nodeParent;
            }
            return tagStack.Count == 0 || (tagStack.Count == 1 && !bSingle) ? _htmlDocument.Root : _nodeCurrent;
        }

        private void SyncToParser(IHTMLParser htmlParser)
        {
            HTMLTagStack tagStack = htmlParser?.TagStack;
            if (tagStack == null || tagStack.Count == 0) return;

            if (_dictNodes.TryGetValue(tagStack[tagStack.Count - 1], out HTMLNode nodeOpen) && _nodeCurrent.IsWithin(nodeOpen)) CloseTo(nodeOpen);
        }

        /// <summary>Ends the open nodes inside nodeTarget, innermost first, leaving nodeTarget current.</summary>
        private void CloseTo(HTMLNode nodeTarget)
        {
            while (_nodeCurrent != null && !ReferenceEquals(_nodeCurrent, nodeTarget) && _nodeCurrent.NodeType == HTMLNodeType.Element)
            {
                HTMLNode nodeEnded = _nodeCurrent;
                _dictNodes.Remove(nodeEnded.Element);
                NodeClosed?.Invoke(nodeEnded);
                _nodeCurrent = nodeEnded.Parent;
            }
            _nodeCurrent = nodeTarget;
        }
    }
}
