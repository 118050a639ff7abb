// Replacement of the maker's WelmeLio framework (not served): written from the project's callers.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using WelmeLio.Core.WEB.Common;
using WelmeLio.Core.WEB.Markup.HTML.Constant;
using WelmeLio.Core.WEB.Markup.HTML.Elements;
using WelmeLio.Core.WEB.Markup.HTML.Interface;

namespace WelmeLio.Core.WEB.Markup.HTML.Extraction
{
    /// <summary>Shared rules of the text extractors: which elements hide their text and which break lines.</summary>
    internal static class ExtractorRules
    {
        private static readonly HashSet<TagID> _setHidden = new HashSet<TagID>
        {
            TagID.Script, TagID.Style, TagID.NoScript, TagID.Template, TagID.Head, TagID.Title, TagID.Select, TagID.Object, TagID.Svg
        };

        private static readonly HashSet<TagID> _setBlock = new HashSet<TagID>
        {
            TagID.Body, TagID.Div, TagID.P, TagID.H1, TagID.H2, TagID.H3, TagID.H4, TagID.H5, TagID.H6, TagID.UL, TagID.OL, TagID.LI,
            TagID.DL, TagID.DT, TagID.DD, TagID.Table, TagID.TR, TagID.Caption, TagID.BlockQuote, TagID.Pre, TagID.HR, TagID.Form,
            TagID.FieldSet, TagID.Section, TagID.Article, TagID.Header, TagID.Footer, TagID.Nav, TagID.Aside, TagID.Main,
            TagID.Figure, TagID.FigCaption, TagID.Address, TagID.Details, TagID.Summary, TagID.Center, TagID.Br
        };

        public static bool IsHidden(HTMLTagStack tagStack)
        {
            foreach (HTMLElementOpen elementOpen in tagStack)
            {
                if (_setHidden.Contains(elementOpen.NameID)) return true;
            }
            return false;
        }

        public static bool IsHiddenTag(TagID tagID) => _setHidden.Contains(tagID);

        public static bool IsBlock(TagID tagID) => _setBlock.Contains(tagID);

        /// <summary>Decoded text with whitespace runs made one space (not trimmed).</summary>
        public static string Collapse(HTMLTextDecoder textDecoder, string strContent)
        {
            return CollapseSpaces(textDecoder.Decode(strContent) ?? string.Empty);
        }

        /// <summary>Whitespace runs made one space (not trimmed).</summary>
        public static string CollapseSpaces(string strText)
        {
            StringBuilder sbOut = new StringBuilder(strText.Length);
            bool bSpace = false;
            foreach (char chValue in strText)
            {
                if (char.IsWhiteSpace(chValue))
                {
                    if (!bSpace) sbOut.Append(' ');
                    bSpace = true;
                    continue;
                }
                bSpace = false;
                sbOut.Append(chValue);
            }
            return sbOut.ToString();
        }
    }

    /// <summary>
    /// Writes the readable text of HTML to the target writer (SetTarget): character references decoded, whitespace
    /// collapsed, block elements and br on new lines (blank lines not repeated), script, style and head left out.
    /// </summary>
    public class ExtractorText : IHTMLProcessor
    {
        private readonly HTMLTextDecoder _textDecoder = new HTMLTextDecoder();
        private TextWriter _textWriter;
        private bool _bLineStart = true;
        private bool _bPendingSpace;
        private int _iNewLines = 2;

        /// <summary>Sets the writer the text goes to; null stops the output.</summary>
        public void SetTarget(TextWriter textWriter)
        {
            _textWriter = textWriter;
            _bLineStart = true;
            _bPendingSpace = false;
            _iNewLines = 2;
        }

        public void OnBegin(IHTMLParser htmlParser)
        {
            _bLineStart = true;
            _bPendingSpace = false;
            _iNewLines = 2;
        }

        public void OnOpenTag(IHTMLParser htmlParser, HTMLElementOpen elementOpen, bool bSingle)
        {
            if (ExtractorRules.IsBlock(elementOpen.NameID)) BreakLine(1);
            if (elementOpen.NameID == TagID.LI) Write("- ");
        }

        public void OnTextBlock(IHTMLParser htmlParser, HTMLElementText elementText)
        {
            if (_textWriter == null || ExtractorRules.IsHidden(htmlParser.TagStack)) return;

            string strText = ExtractorRules.Collapse(_textDecoder, elementText.Content);
            if (strText.Trim().Length == 0)
            {
                if (strText.Length > 0 && !_bLineStart) _bPendingSpace = true;
                return;
            }

            if (strText[0] == ' ' && !_bLineStart) _bPendingSpace = true;
            bool bTrailing = strText[strText.Length - 1] == ' ';
            Write(strText.Trim());
            _bPendingSpace = bTrailing;
        }

        public void OnCloseTag(IHTMLParser htmlParser, HTMLElementClose elementClose)
        {
            if (ExtractorRules.IsBlock(elementClose.NameID)) BreakLine(elementClose.NameID == TagID.P ? 2 : 1);
        }

        public void OnDirective(IHTMLParser htmlParser, HTMLElementText elementText)
        {
        }

        public void OnComment(IHTMLParser htmlParser, HTMLElementText elementText)
        {
        }

        public void OnEnd(IHTMLParser htmlParser)
        {
            _textWriter?.Flush();
        }

        private void Write(string strText)
        {
            if (_textWriter == null) return;
            if (_bPendingSpace && !_bLineStart) _textWriter.Write(' ');
            _textWriter.Write(strText);
            _bPendingSpace = false;
            _bLineStart = false;
            _iNewLines = 0;
        }

        private void BreakLine(int iLines)
        {
            if (_textWriter == null) return;
            while (_iNewLines < iLines)
            {
                _textWriter.WriteLine();
                _iNewLines++;
            }
            _bLineStart = true;
            _bPendingSpace = false;
        }
    }

    /// <summary>Hands each piece of readable text (decoded, whitespace collapsed, not empty) to an action; script, style and head are left out.</summary>
    public class ExtractorTextProcess : IHTMLProcessor
    {
        private readonly HTMLTextDecoder _textDecoder = new HTMLTextDecoder();
        private readonly Action<string> _actText;

        public ExtractorTextProcess(Action<string> actText)
        {
            _actText = actText ?? throw new ArgumentNullException(nameof(actText));
        }

        public void OnBegin(IHTMLParser htmlParser)
        {
        }

        public void OnOpenTag(IHTMLParser htmlParser, HTMLElementOpen elementOpen, bool bSingle)
        {
        }

        public void OnTextBlock(IHTMLParser htmlParser, HTMLElementText elementText)
        {
            if (ExtractorRules.IsHidden(htmlParser.TagStack)) return;

            string strText = ExtractorRules.Collapse(_textDecoder, elementText.Content).Trim();
            if (strText.Length > 0) _actText(strText);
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
}
