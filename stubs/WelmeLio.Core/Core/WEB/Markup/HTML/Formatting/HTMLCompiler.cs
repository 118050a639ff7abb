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
    /// Writes the markup it receives back out as HTML, compactly: tags with their attributes (quotes in values
    /// escaped), text and comments as they came (text is markup text: character references stay as written).
    /// </summary>
    public class HTMLCompiler : IHTMLProcessor
    {
        private readonly TextWriter _textWriter;

        public HTMLCompiler(TextWriter textWriter)
        {
            _textWriter = textWriter ?? throw new ArgumentNullException(nameof(textWriter));
        }

        protected TextWriter Writer => _textWriter;

        public virtual void OnBegin(IHTMLParser htmlParser)
        {
        }

        public virtual void OnOpenTag(IHTMLParser htmlParser, HTMLElementOpen elementOpen, bool bSingle)
        {
            WriteOpenTag(elementOpen, bSingle);
        }

        public virtual void OnTextBlock(IHTMLParser htmlParser, HTMLElementText elementText)
        {
            _textWriter.Write(elementText.Content);
        }

        public virtual void OnCloseTag(IHTMLParser htmlParser, HTMLElementClose elementClose)
        {
            WriteCloseTag(elementClose);
        }

        public virtual void OnDirective(IHTMLParser htmlParser, HTMLElementText elementText)
        {
            WriteDirective(elementText.Content);
        }

        public virtual void OnComment(IHTMLParser htmlParser, HTMLElementText elementText)
        {
            _textWriter.Write("<!--");
            _textWriter.Write(elementText.Content);
            _textWriter.Write("-->");
        }

        public virtual void OnEnd(IHTMLParser htmlParser)
        {
            _textWriter.Flush();
        }

        protected void WriteOpenTag(HTMLElementOpen elementOpen, bool bSingle)
        {
            if (string.IsNullOrEmpty(elementOpen.Name)) return;

            _textWriter.Write('<');
            _textWriter.Write(elementOpen.Name);
            if (elementOpen.HasParameters)
            {
                foreach (KeyValuePair<string, string> pair in elementOpen.ParsedParameters)
                {
                    _textWriter.Write(' ');
                    _textWriter.Write(pair.Key);
                    if (pair.Value == null) continue;
                    _textWriter.Write("=\"");
                    _textWriter.Write(pair.Value.Replace("\"", "&quot;"));
                    _textWriter.Write('"');
                }
            }
            _textWriter.Write(bSingle && !elementOpen.IsVoid ? " />" : ">");
        }

        protected void WriteCloseTag(HTMLElementClose elementClose)
        {
            if (string.IsNullOrEmpty(elementClose.Name) || elementClose.NameID.IsVoid()) return;

            _textWriter.Write("</");
            _textWriter.Write(elementClose.Name);
            _textWriter.Write('>');
        }

        protected void WriteDirective(string strContent)
        {
            if (string.IsNullOrEmpty(strContent)) return;

            if (strContent.StartsWith("xml", StringComparison.OrdinalIgnoreCase))
            {
                _textWriter.Write("<?");
                _textWriter.Write(strContent);
                _textWriter.Write("?>");
            }
            else
            {
                _textWriter.Write("<!");
                _textWriter.Write(strContent);
                _textWriter.Write('>');
            }
        }
    }
}
