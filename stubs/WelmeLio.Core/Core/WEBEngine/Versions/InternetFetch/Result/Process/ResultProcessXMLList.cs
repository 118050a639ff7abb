// Replacement of the maker's WelmeLio framework (not served): written from the project's callers.
using System.Collections.Generic;
using System.IO;
using WelmeLio.Core.WEB.Markup.XML.Interface;
using WelmeLio.Core.WEB.Markup.XML.Parsing;
using WelmeLio.Core.WEBEngine.Versions.InternetFetch.Interface;
using WelmeLio.Core.WEBEngine.Versions.InternetFetch.Result.Fetch;

namespace WelmeLio.Core.WEBEngine.Versions.InternetFetch.Result.Process
{
    /// <summary>Parses the content as XML, feeding every processor added (usually in <c>OnFetchInitialise</c>) in order.</summary>
    public class ResultProcessXMLList : ResultFetch
    {
        private readonly List<IXMLProcessor> _listProcessors = new List<IXMLProcessor>();

        public ResultProcessXMLList(IResourceReader resourceReader) : base(resourceReader)
        {
        }

        /// <summary>The processors fed by the parse.</summary>
        public IReadOnlyList<IXMLProcessor> Processors => _listProcessors;

        /// <summary>Adds a processor to feed with the document.</summary>
        public void AddProcessor(IXMLProcessor xmlProcessor)
        {
            if (xmlProcessor != null && !_listProcessors.Contains(xmlProcessor))
            {
                _listProcessors.Add(xmlProcessor);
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

                XMLParser xmlParser = new XMLParser();
                xmlParser.ProcessSource(reader, _listProcessors, () => !IsCancelled);
            }
        }
    }
}
