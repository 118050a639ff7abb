// Replacement of the maker's WelmeLio framework (not served): written from the project's callers.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using WelmeLio.Core.WEB.Markup.HTML.Constant;
using WelmeLio.Core.WEB.Markup.HTML.Elements;
using WelmeLio.Core.WEB.Markup.HTML.Interface;
using WelmeLio.Core.WEB.Markup.ML.Elements;

namespace WelmeLio.Core.WEB.Markup.HTML.Parsing
{
    /// <summary>
    /// Reads HTML and hands its tags, text, comments and directives to processors in document order, as written
    /// (no tags are added or moved). The tag stack follows the open elements, with the implied ends of HTML
    /// (a new &lt;p&gt;, &lt;li&gt;, &lt;dt&gt;, &lt;td&gt; ... ends the previous one) applied silently.
    /// Script, style, title and textarea content comes as one text block; whitespace-only text holding a line break
    /// (the indentation between tags) is not passed on, except inside pre and textarea.
    /// </summary>
    public class HTMLParser : IHTMLParser
    {
        private static readonly HashSet<TagID> _setRawText = new HashSet<TagID>
        {
            TagID.Script, TagID.Style, TagID.Title, TagID.TextArea, TagID.Xmp, TagID.IFrame, TagID.NoEmbed, TagID.NoFrames, TagID.PlainText
        };

        private static readonly HashSet<TagID> _setClosesParagraph = new HashSet<TagID>
        {
            TagID.P, TagID.Div, TagID.DL, TagID.DT, TagID.DD, TagID.UL, TagID.OL, TagID.LI, TagID.Table, TagID.H1, TagID.H2, TagID.H3,
            TagID.H4, TagID.H5, TagID.H6, TagID.Pre, TagID.Form, TagID.BlockQuote, TagID.HR, TagID.Address, TagID.Section,
            TagID.Article, TagID.Header, TagID.Footer, TagID.Nav, TagID.Aside, TagID.FieldSet, TagID.Figure, TagID.Main,
            TagID.Menu, TagID.Details, TagID.Listing, TagID.Center, TagID.Dir, TagID.HGroup, TagID.Dialog, TagID.Summary
        };

        private HTMLTagStack _tagStack = new HTMLTagStack();

        public HTMLTagStack TagStack => _tagStack;

        /// <summary>Parses a whole document: OnBegin, the markup, OnEnd; stops early when funcContinue answers false.</summary>
        public void ProcessSource(TextReader textReader, IHTMLProcessor htmlProcessor, Func<bool> funcContinue)
        {
            ProcessSource(textReader.ReadToEnd(), new[] { htmlProcessor }, funcContinue);
        }

        public void ProcessSource(TextReader textReader, IEnumerable<IHTMLProcessor> htmlProcessors, Func<bool> funcContinue)
        {
            ProcessSource(textReader.ReadToEnd(), htmlProcessors, funcContinue);
        }

        public void ProcessSource(string strSource, IHTMLProcessor htmlProcessor, Func<bool> funcContinue)
        {
            ProcessSource(strSource, new[] { htmlProcessor }, funcContinue);
        }

        public void ProcessSource(string strSource, IEnumerable<IHTMLProcessor> htmlProcessors, Func<bool> funcContinue)
        {
            IHTMLProcessor[] arrProcessors = htmlProcessors.Where(processor => processor != null).ToArray();

            _tagStack = new HTMLTagStack();
            foreach (IHTMLProcessor processor in arrProcessors) processor.OnBegin(this);

            Parse(strSource, arrProcessors, funcContinue, false);

            foreach (IHTMLProcessor processor in arrProcessors) processor.OnEnd(this);
            _tagStack.Clear();
        }

        /// <summary>
        /// Parses a fragment into a processor that is already running (no OnBegin/OnEnd): the document frame
        /// (doctype, html, head with its content, body) is left out so the fragment can sit inside another document.
        /// </summary>
        public void ProcessSnippet(string strSource, IHTMLProcessor htmlProcessor)
        {
            if (string.IsNullOrEmpty(strSource) || htmlProcessor == null) return;

            HTMLTagStack stackOuter = _tagStack;
            _tagStack = new HTMLTagStack();
            try
            {
                Parse(strSource, new[] { htmlProcessor }, null, true);
            }
            finally
            {
                _tagStack = stackOuter;
            }
        }

        private void Parse(string strSource, IHTMLProcessor[] arrProcessors, Func<bool> funcContinue, bool bSnippet)
        {
            MLTokenizer tokenizer = new MLTokenizer(strSource);
            int iHeadDepth = 0;

            while (tokenizer.Next(out MLToken token))
            {
                if (funcContinue != null && !funcContinue()) break;

                switch (token.Type)
                {
                    case MLTokenType.Text:
                    case MLTokenType.CData:
                        if (token.Content.Length == 0 || (bSnippet && iHeadDepth > 0)) break;
                        if (IsLayoutWhiteSpace(token.Content) && !_tagStack.Contains(TagID.Pre) && !_tagStack.Contains(TagID.TextArea)) break;
                        HTMLElementText elementText = new HTMLElementText(token.Content);
                        foreach (IHTMLProcessor processor in arrProcessors) processor.OnTextBlock(this, elementText);
                        break;

                    case MLTokenType.Comment:
                        if (bSnippet && iHeadDepth > 0) break;
                        HTMLElementText elementComment = new HTMLElementText(token.Content);
                        foreach (IHTMLProcessor processor in arrProcessors) processor.OnComment(this, elementComment);
                        break;

                    case MLTokenType.Directive:
                        if (bSnippet) break;
                        HTMLElementText elementDirective = new HTMLElementText(token.Content);
                        foreach (IHTMLProcessor processor in arrProcessors) processor.OnDirective(this, elementDirective);
                        break;

                    case MLTokenType.Open:
                        HTMLElementOpen elementOpen = new HTMLElementOpen(token.Name);
                        if (token.Attributes != null)
                        {
                            foreach (KeyValuePair<string, string> pair in token.Attributes) elementOpen.ParsedParameters.AddParsed(pair.Key, pair.Value);
                        }

                        bool bSingle = token.SelfClosing || elementOpen.IsVoid;
                        bool bRawText = !bSingle && _setRawText.Contains(elementOpen.NameID);
                        string strRawText = bRawText ? tokenizer.ReadRawText(token.Name) : null;

                        if (bSnippet && IsFrame(elementOpen.NameID, ref iHeadDepth, true)) break;
                        if (bSnippet && iHeadDepth > 0) break;

                        ApplyImpliedEnds(elementOpen.NameID);
                        if (!bSingle) _tagStack.Push(elementOpen);

                        foreach (IHTMLProcessor processor in arrProcessors) processor.OnOpenTag(this, elementOpen, bSingle);

                        if (!string.IsNullOrEmpty(strRawText))
                        {
                            HTMLElementText elementRaw = new HTMLElementText(strRawText);
                            foreach (IHTMLProcessor processor in arrProcessors) processor.OnTextBlock(this, elementRaw);
                        }
                        break;

                    case MLTokenType.Close:
                        HTMLElementClose elementClose = new HTMLElementClose(token.Name);
                        if (bSnippet && IsFrame(elementClose.NameID, ref iHeadDepth, false)) break;
                        if (bSnippet && iHeadDepth > 0) break;
                        if (elementClose.NameID.IsVoid()) break;

                        int iIndex = elementClose.NameID == TagID.Unknown ? _tagStack.IndexOf(elementClose.Name) : _tagStack.IndexOf(elementClose.NameID);
                        if (iIndex >= 0)
                        {
                            elementClose.OpenTag = _tagStack[iIndex];
                            _tagStack.PopTo(iIndex + 1);
                        }

                        foreach (IHTMLProcessor processor in arrProcessors) processor.OnCloseTag(this, elementClose);

                        if (iIndex >= 0) _tagStack.PopTo(iIndex);
                        break;
                }
            }
        }

        /// <summary>Whitespace that only lays out the source (it holds a line break), as between indented block tags.</summary>
        private static bool IsLayoutWhiteSpace(string strText)
        {
            bool bLineBreak = false;
            foreach (char chValue in strText)
            {
                if (!char.IsWhiteSpace(chValue)) return false;
                if (chValue == '\n' || chValue == '\r') bLineBreak = true;
            }
            return bLineBreak;
        }

        private static bool IsFrame(TagID tagID, ref int iHeadDepth, bool bOpen)
        {
            switch (tagID)
            {
                case TagID.Html:
                case TagID.Body:
                    return true;
                case TagID.Head:
                    iHeadDepth = bOpen ? iHeadDepth + 1 : Math.Max(0, iHeadDepth - 1);
                    return true;
            }
            return false;
        }

        /// <summary>Ends the elements HTML ends implicitly when tagID opens.</summary>
        private void ApplyImpliedEnds(TagID tagID)
        {
            if (_setClosesParagraph.Contains(tagID) && _tagStack.Current?.NameID == TagID.P)
            {
                _tagStack.Pop();
            }

            switch (tagID)
            {
                case TagID.LI:
                    CloseWithin(new[] { TagID.LI }, new[] { TagID.UL, TagID.OL, TagID.Menu, TagID.Dir });
                    break;
                case TagID.DT:
                case TagID.DD:
                    CloseWithin(new[] { TagID.DT, TagID.DD }, new[] { TagID.DL });
                    break;
                case TagID.Option:
                    CloseWithin(new[] { TagID.Option }, new[] { TagID.Select, TagID.DataList, TagID.OptGroup });
                    break;
                case TagID.OptGroup:
                    CloseWithin(new[] { TagID.OptGroup }, new[] { TagID.Select });
                    break;
                case TagID.TR:
                    CloseWithin(new[] { TagID.TR }, new[] { TagID.Table, TagID.TBody, TagID.THead, TagID.TFoot });
                    break;
                case TagID.TD:
                case TagID.TH:
                    CloseWithin(new[] { TagID.TD, TagID.TH }, new[] { TagID.TR, TagID.Table });
                    break;
                case TagID.TBody:
                case TagID.THead:
                case TagID.TFoot:
                    CloseWithin(new[] { TagID.TBody, TagID.THead, TagID.TFoot }, new[] { TagID.Table });
                    break;
            }
        }

        private void CloseWithin(TagID[] arrEnded, TagID[] arrScope)
        {
            int iEnded = _tagStack.IndexOf(_tagStack.Count - 1, element => Array.IndexOf(arrEnded, element.NameID) >= 0);
            if (iEnded < 0) return;

            int iScope = _tagStack.IndexOf(_tagStack.Count - 1, element => Array.IndexOf(arrScope, element.NameID) >= 0);
            if (iEnded > iScope) _tagStack.PopTo(iEnded);
        }
    }
}
