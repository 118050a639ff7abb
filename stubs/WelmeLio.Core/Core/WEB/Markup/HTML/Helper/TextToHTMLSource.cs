// Replacement of the maker's WelmeLio framework (not served): written from the project's callers.
using System;
using System.Net;
using System.Text.RegularExpressions;
using WelmeLio.Core.WEB.Markup.HTML.Constant;
using WelmeLio.Core.WEB.Markup.HTML.Elements;
using WelmeLio.Core.WEB.Markup.HTML.Interface;

namespace WelmeLio.Core.WEB.Markup.HTML.Helper
{
    /// <summary>
    /// Turns plain text (notes) into HTML for a processor: blank-line separated paragraphs become &lt;p&gt;, line breaks &lt;br&gt;,
    /// web addresses links; the text is HTML-encoded. With ProcessInline the processor is not begun or ended (it is framed by the caller).
    /// </summary>
    public class TextToHTMLSource : IHTMLParser
    {
        private static readonly Regex _regexLink = new Regex(@"\b(?:https?|ftp)://[^\s<>""']+|\bwww\.[^\s<>""']+", RegexOptions.IgnoreCase | RegexOptions.Compiled);
        private static readonly Regex _regexParagraphs = new Regex(@"\r?\n[ \t]*\r?\n\s*", RegexOptions.Compiled);

        private HTMLTagStack _tagStack = new HTMLTagStack();

        public HTMLTagStack TagStack => _tagStack;

        /// <summary>True to leave OnBegin and OnEnd to the caller.</summary>
        public bool ProcessInline { get; set; }

        public void ProcessSource(string strText, IHTMLProcessor htmlProcessor)
        {
            if (htmlProcessor == null) return;

            _tagStack = new HTMLTagStack();
            if (!ProcessInline) htmlProcessor.OnBegin(this);

            foreach (string strParagraph in _regexParagraphs.Split(strText ?? string.Empty))
            {
                string strTrimmed = strParagraph.Trim();
                if (strTrimmed.Length == 0) continue;

                HTMLElementOpen elementParagraph = new HTMLElementOpen(TagID.P);
                _tagStack.Push(elementParagraph);
                htmlProcessor.OnOpenTag(this, elementParagraph, false);

                string[] arrLines = strTrimmed.Replace("\r\n", "\n").Split('\n');
                for (int ii = 0; ii < arrLines.Length; ii++)
                {
                    if (ii > 0) htmlProcessor.OnOpenTag(this, new HTMLElementOpen(TagID.Br), true);
                    WriteLine(htmlProcessor, arrLines[ii].TrimEnd());
                }

                htmlProcessor.OnCloseTag(this, elementParagraph.CreateClose());
                _tagStack.Pop();
            }

            if (!ProcessInline) htmlProcessor.OnEnd(this);
        }

        private void WriteLine(IHTMLProcessor htmlProcessor, string strLine)
        {
            int iPos = 0;
            foreach (Match match in _regexLink.Matches(strLine))
            {
                string strLink = match.Value.TrimEnd('.', ',', ';', ':', ')', '!', '?');
                if (match.Index > iPos) WriteText(htmlProcessor, strLine.Substring(iPos, match.Index - iPos));

                string strHref = strLink.StartsWith("www.", StringComparison.OrdinalIgnoreCase) ? "http://" + strLink : strLink;
                HTMLElementOpen elementAnchor = new HTMLElementOpen(TagID.A);
                elementAnchor.ParsedParameters.SetValue("href", WebUtility.HtmlEncode(strHref));
                _tagStack.Push(elementAnchor);
                htmlProcessor.OnOpenTag(this, elementAnchor, false);
                WriteText(htmlProcessor, strLink);
                htmlProcessor.OnCloseTag(this, elementAnchor.CreateClose());
                _tagStack.Pop();

                iPos = match.Index + strLink.Length;
            }
            if (iPos < strLine.Length) WriteText(htmlProcessor, strLine.Substring(iPos));
        }

        private void WriteText(IHTMLProcessor htmlProcessor, string strText)
        {
            if (strText.Length == 0) return;
            htmlProcessor.OnTextBlock(this, new HTMLElementText(WebUtility.HtmlEncode(strText)));
        }
    }
}
