// Replacement of the maker's WelmeLio framework (not served): written from the project's callers.
using System;
using WelmeLio.Core.WEB.Markup.HTML.Document;
using WelmeLio.Core.WEB.Markup.HTML.Elements;
using WelmeLio.Core.WEB.Markup.HTML.Interface;

namespace WelmeLio.Core.WEB.Markup.HTML.Document.Navigation
{
    /// <summary>Plays an HTMLDocument back to a processor as a parser would, in document order, with a matching tag stack.</summary>
    public class HTMLNodeIterator : IHTMLParser
    {
        private readonly HTMLDocument _htmlDocument;
        private HTMLTagStack _tagStack = new HTMLTagStack();

        public HTMLNodeIterator(HTMLDocument htmlDocument)
        {
            _htmlDocument = htmlDocument ?? throw new ArgumentNullException(nameof(htmlDocument));
        }

        public HTMLDocument Document => _htmlDocument;

        public HTMLTagStack TagStack => _tagStack;

        /// <summary>The node being played back.</summary>
        public HTMLNode CurrentNode { get; private set; }

        /// <summary>Plays the whole document (no OnBegin/OnEnd: the caller frames it); stops when funcContinue answers false.</summary>
        public void PumpProcessor(IHTMLProcessor htmlProcessor, Func<bool> funcContinue)
        {
            _tagStack = new HTMLTagStack();
            foreach (HTMLNode node in _htmlDocument.Root.Children)
            {
                if (!Pump(node, htmlProcessor, funcContinue)) break;
            }
            CurrentNode = null;
            _tagStack.Clear();
        }

        private bool Pump(HTMLNode node, IHTMLProcessor htmlProcessor, Func<bool> funcContinue)
        {
            if (funcContinue != null && !funcContinue()) return false;

            CurrentNode = node;
            switch (node.NodeType)
            {
                case HTMLNodeType.Text:
                    htmlProcessor.OnTextBlock(this, new HTMLElementText(node.Content));
                    return true;
                case HTMLNodeType.Comment:
                    htmlProcessor.OnComment(this, new HTMLElementText(node.Content));
                    return true;
                case HTMLNodeType.Directive:
                    htmlProcessor.OnDirective(this, new HTMLElementText(node.Content));
                    return true;
                case HTMLNodeType.Element:
                    if (node.IsSingle)
                    {
                        htmlProcessor.OnOpenTag(this, node.Element, true);
                        return true;
                    }

                    _tagStack.Push(node.Element);
                    htmlProcessor.OnOpenTag(this, node.Element, false);
                    bool bContinue = true;
                    foreach (HTMLNode nodeChild in node.Children)
                    {
                        if (!Pump(nodeChild, htmlProcessor, funcContinue))
                        {
                            bContinue = false;
                            break;
                        }
                    }
                    CurrentNode = node;
                    htmlProcessor.OnCloseTag(this, node.Element.CreateClose());
                    _tagStack.Pop();
                    return bContinue;
            }
            return true;
        }
    }
}
