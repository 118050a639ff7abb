/*
 * Imports every link found in an ordinary HTML page. One reusable link extractor collects the
 * links while the page is parsed. If any are found, they are added to a new folder named after the
 * source's host and path, under the source's offset path.
 */
using VelriTro.Engine.Exchange.Import.Common;
using VelriTro.Engine.Exchange.Import.Interfaces;
using WelmeLio.Core.Architecture.Interface;
using WelmeLio.Core.WEB.Common;
using WelmeLio.Core.WEB.Location;
using WelmeLio.Core.WEB.Markup.HTML.Extraction.Resource;
using WelmeLio.Core.WEB.Markup.HTML.Parsing;
using WelmeLio.Core.WEB.Location.Extras;
using System.IO;

namespace VelriTro.Engine.Exchange.Import.Parser
{
    public class ParserTextHTML : ParserText
    {
        #region Members

        private readonly ResourceExtractorLink _linkProcessor;

        #endregion

        #region Constructors

        public ParserTextHTML(string strAnchorLocation, IBufferTarget parserTarget) : base(parserTarget)
        {
            // The extractor is created once per parser and reused for every source. It takes the
            // anchor location as its base address and URLHelper.FilterSpecialLink as its filter.
            _linkProcessor = new ResourceExtractorLink(MimeTypes, true, URLHelper.FilterSpecialLink) { BaseAddress = strAnchorLocation };
        }

        #endregion

        #region Methods (ParserText)

        public override void ParseText(IMonitor monitor, ISourceText srcSupplier, TextReader textReader)
        {
            HTMLParser htmlParser = new HTMLParser();
            Url urlSourceAddress = new Url(srcSupplier.Name, "http");

            monitor.SetMessageTemplate(srcSupplier.Name);
            // Because the extractor is reused, links from the previous source are cleared first.
            _linkProcessor.ResetLinks();
            htmlParser.ProcessSource(textReader, new[] { _linkProcessor }, () => monitor.Running);
            // A cancelled run adds nothing, even if some links were already found.
            if (!monitor.Running) return;

            // No folder is created for a page without links.
            if (!_linkProcessor.HaveLinks) return;
            Target.MoveTo(srcSupplier.OffsetPath);
            Target.Enter(urlSourceAddress.HostAndPath());
            Target.AddLinks(_linkProcessor.Links);
            Target.Exit();
        }

        #endregion

    }
}
