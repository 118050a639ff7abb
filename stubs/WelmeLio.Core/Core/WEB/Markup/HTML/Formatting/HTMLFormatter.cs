// Replacement of the maker's WelmeLio framework (not served): written from the project's callers.
using System;
using System.Collections.Generic;
using System.IO;
using WelmeLio.Core.WEB.Markup.HTML.Constant;
using WelmeLio.Core.WEB.Markup.HTML.Elements;
using WelmeLio.Core.WEB.Markup.HTML.Interface;

namespace WelmeLio.Core.WEB.Markup.HTML.Formatting
{
    /// <summary>
    /// Writes the markup it receives as readable HTML: block elements start on their own indented line, whitespace-only
    /// text between them is dropped and runs of whitespace in text become one space (except inside pre, textarea, script and style).
    /// </summary>
    public class HTMLFormatter : HTMLCompiler
    {
        private static readonly HashSet<TagID> _setBlock = new HashSet<TagID>
        {
            TagID.Html, TagID.Head, TagID.Body, TagID.Title, TagID.Meta, TagID.Link, TagID.Style, TagID.Script, TagID.Base,
            TagID.Div, TagID.P, TagID.H1, TagID.H2, TagID.H3, TagID.H4, TagID.H5, TagID.H6, TagID.UL, TagID.OL, TagID.LI,
            TagID.DL, TagID.DT, TagID.DD, TagID.Table, TagID.THead, TagID.TBody, TagID.TFoot, TagID.TR, TagID.TD, TagID.TH,
            TagID.Caption, TagID.BlockQuote, TagID.Pre, TagID.HR, TagID.Form, TagID.FieldSet, TagID.Section, TagID.Article,
            TagID.Header, TagID.Footer, TagID.Nav, TagID.Aside, TagID.Main, TagID.Figure, TagID.FigCaption, TagID.Address,
            TagID.Details, TagID.Summary, TagID.NoScript, TagID.Center
        };

        private static readonly HashSet<TagID> _setPreserve = new HashSet<TagID> { TagID.Pre, TagID.TextArea, TagID.Script, TagID.Style, TagID.Xmp };

        private readonly List<OpenBlock> _listOpen = new List<OpenBlock>();
        private int _iPreserve;
        private bool _bLineStart = true;

        public HTMLFormatter(TextWriter textWriter) : base(textWriter)
        {
        }

        /// <summary>The text of one indentation step.</summary>
        public string Indent { get; set; } = "  ";

        public override void OnBegin(IHTMLParser htmlParser)
        {
            _listOpen.Clear();
            _iPreserve = 0;
            _bLineStart = true;
        }

        public override void OnOpenTag(IHTMLParser htmlParser, HTMLElementOpen elementOpen, bool bSingle)
        {
            Prune(htmlParser);

            bool bBlock = _setBlock.Contains(elementOpen.NameID);
            if (bBlock && _iPreserve == 0)
            {
                if (_listOpen.Count > 0) _listOpen[_listOpen.Count - 1].HasBlockChild = true;
                NewLine();
            }

            if (_bLineStart && _iPreserve == 0) WriteIndent();
            WriteOpenTag(elementOpen, bSingle);
            _bLineStart = false;

            bool bContainer = !bSingle && !elementOpen.IsVoid;
            if (bContainer && bBlock)
            {
                bool bFromParser = htmlParser?.TagStack != null && htmlParser.TagStack.IndexOf(htmlParser.TagStack.Count - 1, element => ReferenceEquals(element, elementOpen)) >= 0;
                _listOpen.Add(new OpenBlock(elementOpen, bFromParser));
                if (_setPreserve.Contains(elementOpen.NameID)) _iPreserve++;
            }
            if ((bBlock && !bContainer) || elementOpen.NameID == TagID.Br)
            {
                if (_iPreserve == 0) NewLine();
            }
        }

        public override void OnTextBlock(IHTMLParser htmlParser, HTMLElementText elementText)
        {
            string strText = elementText.Content;
            if (_iPreserve > 0)
            {
                Writer.Write(strText);
                _bLineStart = strText.EndsWith("\n");
                return;
            }

            string strCollapsed = Extraction.ExtractorRules.CollapseSpaces(strText);
            if (strCollapsed.Trim().Length == 0)
            {
                if (!_bLineStart && strCollapsed.Length > 0) Writer.Write(' ');
                return;
            }
            if (_bLineStart)
            {
                WriteIndent();
                strCollapsed = strCollapsed.TrimStart();
            }
            Writer.Write(strCollapsed);
            _bLineStart = false;
        }

        public override void OnCloseTag(IHTMLParser htmlParser, HTMLElementClose elementClose)
        {
            if (elementClose.NameID.IsVoid() || string.IsNullOrEmpty(elementClose.Name)) return;

            int iIndex = _listOpen.FindLastIndex(block => elementClose.OpenTag != null
                ? ReferenceEquals(block.Element, elementClose.OpenTag)
                : string.Equals(block.Element.Name, elementClose.Name, StringComparison.OrdinalIgnoreCase));

            if (iIndex < 0)
            {
                // an inline element, or a block this formatter did not see open
                if (_bLineStart) WriteIndent();
                WriteCloseTag(elementClose);
                _bLineStart = false;
                return;
            }

            OpenBlock block = _listOpen[iIndex];
            bool bPreserved = _setPreserve.Contains(block.Element.NameID);
            RemoveFrom(iIndex);

            if (block.HasBlockChild && _iPreserve == 0) NewLine();
            if (_bLineStart && _iPreserve == 0) WriteIndent();
            WriteCloseTag(elementClose);
            _bLineStart = false;
            if (!bPreserved || _iPreserve == 0) NewLine();
        }

        public override void OnDirective(IHTMLParser htmlParser, HTMLElementText elementText)
        {
            NewLine();
            WriteDirective(elementText.Content);
            _bLineStart = false;
            NewLine();
        }

        public override void OnComment(IHTMLParser htmlParser, HTMLElementText elementText)
        {
            if (_bLineStart) WriteIndent();
            base.OnComment(htmlParser, elementText);
            _bLineStart = false;
        }

        public override void OnEnd(IHTMLParser htmlParser)
        {
            NewLine();
            _listOpen.Clear();
            base.OnEnd(htmlParser);
        }

        /// <summary>Forgets the blocks the parser has ended without a closing tag (a p, li, td ... ended by the next one).</summary>
        private void Prune(IHTMLParser htmlParser)
        {
            HTMLTagStack tagStack = htmlParser?.TagStack;
            if (tagStack == null) return;

            for (int ii = _listOpen.Count - 1; ii >= 0; ii--)
            {
                OpenBlock block = _listOpen[ii];
                if (!block.FromParser) continue;
                if (tagStack.IndexOf(tagStack.Count - 1, element => ReferenceEquals(element, block.Element)) < 0) RemoveFrom(ii);
            }
        }

        private void RemoveFrom(int iIndex)
        {
            for (int ii = _listOpen.Count - 1; ii >= iIndex; ii--)
            {
                if (_setPreserve.Contains(_listOpen[ii].Element.NameID) && _iPreserve > 0) _iPreserve--;
                _listOpen.RemoveAt(ii);
            }
        }

        private void NewLine()
        {
            if (_bLineStart) return;
            Writer.WriteLine();
            _bLineStart = true;
        }

        private void WriteIndent()
        {
            for (int ii = 0; ii < _listOpen.Count; ii++) Writer.Write(Indent);
            _bLineStart = false;
        }

        private sealed class OpenBlock
        {
            public OpenBlock(HTMLElementOpen elementOpen, bool bFromParser)
            {
                Element = elementOpen;
                FromParser = bFromParser;
            }

            public HTMLElementOpen Element { get; }

            /// <summary>True when the parser's tag stack held the element, so its implied end can be seen there.</summary>
            public bool FromParser { get; }

            public bool HasBlockChild { get; set; }
        }
    }
}
