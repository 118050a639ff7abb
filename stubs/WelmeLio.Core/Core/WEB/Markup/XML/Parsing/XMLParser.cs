// Replacement of the maker's WelmeLio framework (not served): written from the project's callers.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using WelmeLio.Core.WEB.Markup.ML.Elements;
using WelmeLio.Core.WEB.Markup.XML.Elements;
using WelmeLio.Core.WEB.Markup.XML.Interface;

namespace WelmeLio.Core.WEB.Markup.XML.Parsing
{
    /// <summary>
    /// Reads XML and hands its tags, text, comments and directives to processors in document order. Forgiving:
    /// a closing tag without its opening tag is passed on but leaves the stack alone; one that skips open elements ends them too.
    /// </summary>
    public class XMLParser : IXMLParser
    {
        private XMLTagStack _tagStack = new XMLTagStack();

        public XMLTagStack TagStack => _tagStack;

        public void ProcessSource(TextReader textReader, IXMLProcessor xmlProcessor, Func<bool> funcContinue)
        {
            ProcessSource(textReader.ReadToEnd(), new[] { xmlProcessor }, funcContinue);
        }

        public void ProcessSource(TextReader textReader, IEnumerable<IXMLProcessor> xmlProcessors, Func<bool> funcContinue)
        {
            ProcessSource(textReader.ReadToEnd(), xmlProcessors, funcContinue);
        }

        public void ProcessSource(string strSource, IXMLProcessor xmlProcessor, Func<bool> funcContinue)
        {
            ProcessSource(strSource, new[] { xmlProcessor }, funcContinue);
        }

        public void ProcessSource(string strSource, IEnumerable<IXMLProcessor> xmlProcessors, Func<bool> funcContinue)
        {
            IXMLProcessor[] arrProcessors = xmlProcessors.Where(processor => processor != null).ToArray();
            _tagStack = new XMLTagStack();

            foreach (IXMLProcessor processor in arrProcessors) processor.OnBegin(this);

            MLTokenizer tokenizer = new MLTokenizer(strSource);
            while (tokenizer.Next(out MLToken token))
            {
                if (funcContinue != null && !funcContinue()) break;

                switch (token.Type)
                {
                    case MLTokenType.Text:
                    case MLTokenType.CData:
                        if (token.Content.Length == 0) break;
                        XMLElementText elementText = new XMLElementText(token.Content, token.Type == MLTokenType.CData);
                        foreach (IXMLProcessor processor in arrProcessors) processor.OnTextBlock(this, elementText);
                        break;

                    case MLTokenType.Comment:
                        XMLElementText elementComment = new XMLElementText(token.Content);
                        foreach (IXMLProcessor processor in arrProcessors) processor.OnComment(this, elementComment);
                        break;

                    case MLTokenType.Directive:
                        XMLElementText elementDirective = new XMLElementText(token.Content);
                        foreach (IXMLProcessor processor in arrProcessors) processor.OnDirective(this, elementDirective);
                        break;

                    case MLTokenType.Open:
                        XMLElementOpen elementOpen = new XMLElementOpen(token.Name);
                        if (token.Attributes != null)
                        {
                            foreach (KeyValuePair<string, string> pair in token.Attributes) elementOpen.ParsedParameters.AddParsed(pair.Key, pair.Value);
                        }

                        if (!token.SelfClosing) _tagStack.Push(elementOpen);
                        foreach (IXMLProcessor processor in arrProcessors) processor.OnOpenTag(this, elementOpen, token.SelfClosing);

                        break;

                    case MLTokenType.Close:
                        XMLElementClose elementClose = new XMLElementClose(token.Name);
                        int iIndex = _tagStack.IndexOf(token.Name);
                        if (iIndex >= 0)
                        {
                            for (int ii = 0; ii < iIndex; ii++) _tagStack.Pop();
                            elementClose.OpenTag = _tagStack.Current;
                        }

                        foreach (IXMLProcessor processor in arrProcessors) processor.OnCloseTag(this, elementClose);

                        if (iIndex >= 0) _tagStack.Pop();
                        break;
                }
            }

            foreach (IXMLProcessor processor in arrProcessors) processor.OnEnd(this);
            _tagStack.Clear();
        }
    }
}
