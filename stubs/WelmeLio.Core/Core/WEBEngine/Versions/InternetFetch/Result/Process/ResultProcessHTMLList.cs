// Replacement of the maker's WelmeLio framework (not served): written from the project's callers.
using System.Collections.Generic;
using System.IO;
using WelmeLio.Core.WEB.Markup.HTML.Interface;
using WelmeLio.Core.WEB.Markup.HTML.Parsing;
using WelmeLio.Core.WEBEngine.Versions.InternetFetch.Interface;
using WelmeLio.Core.WEBEngine.Versions.InternetFetch.Result.Fetch;

namespace WelmeLio.Core.WEBEngine.Versions.InternetFetch.Result.Process
{
    /// <summary>Parses the content as HTML, feeding every processor added (usually in <c>OnFetchInitialise</c>) in order.</summary>
    public class ResultProcessHTMLList : ResultFetch
    {
        private readonly List<IHTMLProcessor> _listProcessors = new List<IHTMLProcessor>();

        public ResultProcessHTMLList(IResourceReader resourceReader) : base(resourceReader)
        {
        }

        /// <summary>The processors fed by the parse.</summary>
        public IReadOnlyList<IHTMLProcessor> Processors => _listProcessors;

        /// <summary>Adds a processor to feed with the document.</summary>
        public void AddProcessor(IHTMLProcessor htmlProcessor)
        {
            if (htmlProcessor != null && !_listProcessors.Contains(htmlProcessor))
            {
                _listProcessors.Add(htmlProcessor);
            }
        }

        private protected override void ProcessContent(Stream content)
        {
            using (TextReader reader = OpenText(content))
            {
                if (_listProcessors.Count == 0)
                {
                    return;
                }

                HTMLParser htmlParser = new HTMLParser();
                htmlParser.ProcessSource(reader, _listProcessors, () => !IsCancelled);
            }
        }
    }
}
