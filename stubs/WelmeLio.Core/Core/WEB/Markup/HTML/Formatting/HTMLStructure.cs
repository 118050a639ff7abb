// Replacement of the maker's WelmeLio framework (not served): written from the project's callers.
using System;
using System.Net;
using WelmeLio.Core.WEB.Markup.HTML.Constant;
using WelmeLio.Core.WEB.Markup.HTML.Elements;
using WelmeLio.Core.WEB.Markup.HTML.Interface;

namespace WelmeLio.Core.WEB.Markup.HTML.Formatting
{
    /// <summary>
    /// Frames the markup passed through it as a whole page for the processor behind it: OnBegin writes the doctype,
    /// html, head (charset and the style sheet the style function gives) and opens body; OnEnd closes them.
    /// </summary>
    public class HTMLStructure : IHTMLProcessor
    {
        private readonly IHTMLProcessor _htmlProcessor;
        private readonly Func<string> _funcStyle;

        private HTMLElementOpen _elementHtml;
        private HTMLElementOpen _elementBody;

        public HTMLStructure(IHTMLProcessor htmlProcessor, Func<string> funcStyle)
        {
            _htmlProcessor = htmlProcessor ?? throw new ArgumentNullException(nameof(htmlProcessor));
            _funcStyle = funcStyle;
        }

        /// <summary>The title written in the head; none when empty.</summary>
        public string Title { get; set; }

        public void OnBegin(IHTMLParser htmlParser)
        {
            _htmlProcessor.OnBegin(htmlParser);
            _htmlProcessor.OnDirective(htmlParser, new HTMLElementText("DOCTYPE html"));

            _elementHtml = new HTMLElementOpen(TagID.Html);
            _htmlProcessor.OnOpenTag(htmlParser, _elementHtml, false);

            HTMLElementOpen elementHead = new HTMLElementOpen(TagID.Head);
            _htmlProcessor.OnOpenTag(htmlParser, elementHead, false);

            HTMLElementOpen elementMeta = new HTMLElementOpen(TagID.Meta);
            elementMeta.ParsedParameters.SetValue("charset", "utf-8");
            _htmlProcessor.OnOpenTag(htmlParser, elementMeta, true);

            if (!string.IsNullOrEmpty(Title))
            {
                HTMLElementOpen elementTitle = new HTMLElementOpen(TagID.Title);
                _htmlProcessor.OnOpenTag(htmlParser, elementTitle, false);
                _htmlProcessor.OnTextBlock(htmlParser, new HTMLElementText(WebUtility.HtmlEncode(Title)));
                _htmlProcessor.OnCloseTag(htmlParser, elementTitle.CreateClose());
            }

            string strStyle = _funcStyle?.Invoke();
            if (!string.IsNullOrEmpty(strStyle))
            {
                HTMLElementOpen elementStyle = new HTMLElementOpen(TagID.Style);
                _htmlProcessor.OnOpenTag(htmlParser, elementStyle, false);
                _htmlProcessor.OnTextBlock(htmlParser, new HTMLElementText(strStyle));
                _htmlProcessor.OnCloseTag(htmlParser, elementStyle.CreateClose());
            }

            _htmlProcessor.OnCloseTag(htmlParser, elementHead.CreateClose());

            _elementBody = new HTMLElementOpen(TagID.Body);
            _htmlProcessor.OnOpenTag(htmlParser, _elementBody, false);
        }

        /// <summary>Adds a heading block (class "title-block") with the text given, encoded.</summary>
        public void AddTitleBlock(IHTMLParser htmlParser, string strTitle)
        {
            HTMLElementOpen elementDiv = new HTMLElementOpen(TagID.Div);
            elementDiv.ParsedParameters.SetValue("class", "title-block");
            _htmlProcessor.OnOpenTag(htmlParser, elementDiv, false);

            HTMLElementOpen elementHeading = new HTMLElementOpen(TagID.H2);
            _htmlProcessor.OnOpenTag(htmlParser, elementHeading, false);
            _htmlProcessor.OnTextBlock(htmlParser, new HTMLElementText(WebUtility.HtmlEncode(strTitle ?? string.Empty)));
            _htmlProcessor.OnCloseTag(htmlParser, elementHeading.CreateClose());

            _htmlProcessor.OnCloseTag(htmlParser, elementDiv.CreateClose());
        }

        public void OnOpenTag(IHTMLParser htmlParser, HTMLElementOpen elementOpen, bool bSingle)
        {
            _htmlProcessor.OnOpenTag(htmlParser, elementOpen, bSingle);
        }

        public void OnTextBlock(IHTMLParser htmlParser, HTMLElementText elementText)
        {
            _htmlProcessor.OnTextBlock(htmlParser, elementText);
        }

        public void OnCloseTag(IHTMLParser htmlParser, HTMLElementClose elementClose)
        {
            _htmlProcessor.OnCloseTag(htmlParser, elementClose);
        }

        public void OnDirective(IHTMLParser htmlParser, HTMLElementText elementText)
        {
            // the frame has its own doctype
        }

        public void OnComment(IHTMLParser htmlParser, HTMLElementText elementText)
        {
            _htmlProcessor.OnComment(htmlParser, elementText);
        }

        public void OnEnd(IHTMLParser htmlParser)
        {
            if (_elementBody != null) _htmlProcessor.OnCloseTag(htmlParser, _elementBody.CreateClose());
            if (_elementHtml != null) _htmlProcessor.OnCloseTag(htmlParser, _elementHtml.CreateClose());
            _elementBody = null;
            _elementHtml = null;
            _htmlProcessor.OnEnd(htmlParser);
        }
    }

    /// <summary>Style sheets for the pages HTMLStructure frames.</summary>
    public static class HTMLStyles
    {
        /// <summary>A plain readable style: system font, limited width, images that fit, title blocks set apart.</summary>
        public static string GetBasicStyle()
        {
            return
                "body { font-family: 'Segoe UI', Tahoma, Arial, sans-serif; font-size: 11pt; line-height: 1.45; color: #222; background: #fff; margin: 12px; }\n" +
                "img { max-width: 100%; height: auto; }\n" +
                "pre, code { font-family: Consolas, 'Courier New', monospace; white-space: pre-wrap; }\n" +
                "blockquote { margin: 8px 0 8px 16px; padding-left: 8px; border-left: 3px solid #ccc; color: #555; }\n" +
                "table { border-collapse: collapse; }\n" +
                "td, th { border: 1px solid #ddd; padding: 2px 6px; }\n" +
                "a { color: #0645ad; }\n" +
                ".title-block { border-bottom: 1px solid #ccc; margin: 16px 0 8px 0; }\n" +
                ".title-block h2 { font-size: 14pt; margin: 0 0 4px 0; }\n";
        }
    }
}
