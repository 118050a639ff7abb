/*
 * Drives one HTML page check on top of the library's fetch-and-parse result class. When a fetch
 * starts, it creates a PageInfo and registers a PageInfoProcessor for it. If content is requested,
 * it also registers a document builder and meta-content processors, so the parser feeds each
 * element to them. When the fetch completes, it stores the extracted HTML and response details in
 * the PageInfo and passes it to the exchange update.
 */
using System;
using System.IO;
using System.Text;
using WelmeLio.Core.Architecture.Logging;
using WelmeLio.Core.Architecture.Logging.Extentions;
using WelmeLio.Core.WEB.Common.ImageIcons;
using WelmeLio.Core.WEB.Common.MIMETypes;
using WelmeLio.Core.WEB.Extensions;
using WelmeLio.Core.WEBEngine.Versions.InternetFetch.Interface;
using WelmeLio.Core.WEBEngine.Versions.InternetFetch.Result.Process;
using WelmeLio.Core.WEB.Markup.HTML.Document;
using WelmeLio.Core.WEB.Markup.HTML.Document.Navigation;
using WelmeLio.Core.WEB.Markup.HTML.Extraction;
using WelmeLio.Core.WEB.Markup.HTML.Formatting;
using WelmeLio.Core.WEB.Markup.HTML.Meta;
using WelmeLio.Core.WEB.Markup.HTML.PipeLine;
using WelmeLio.Core.WEB.RSS.Model;
using VelriTro.Engine.AsyncOperation.OnlineCheck.Extras;
using VelriTro.Storage.Contract.Constant;

namespace VelriTro.Engine.AsyncOperation.OnlineCheck.Result
{
    public class ResultPageHTML : ResultProcessHTMLList
    {
        private readonly PageInfoParams _pageParams;
        private PageInfo _pageInfo;
        private PageInfoProcessor _infoProcessor;

        private HTMLDocument _htmlDocument;
        private MetaContentAnalyser _contentAnalyser;

        internal ResultPageHTML(IResourceReader resourceReader, PageInfoParams pageParams) : base(resourceReader)
        {
            _pageParams = pageParams;
        }

        protected override void OnFetchInitialise()
        {
            // The page's URL and ResponseURL are captured here, and relative links found later
            // while parsing are resolved against that ResponseURL.
            _pageInfo = new PageInfo(this.URL, this.ResponseURL);

            // Debug message.
            if (this.EnableLogging)
                AppLog.Output.WriteInformation("Checking '" + _pageInfo.PageUrl + "'.", "Page Update");

            _infoProcessor = new PageInfoProcessor(_pageInfo);
            this.AddProcessor(_infoProcessor);
            // Does nothing when IncludeContent is false, leaving _htmlDocument null so that
            // ContentExtractComplete later returns an empty string.
            ContentExtractInitialise();

            base.OnFetchInitialise();
        }
        
        protected override void OnFetchComplete()
        {
            // Debug message.
            if (this.EnableLogging)
                AppLog.Output.WriteInformation("Checked '" + _pageInfo.PageUrl + "'.", "Page Update");

            _pageInfo.ContentHTML = ContentExtractComplete();
            // Both statuses are set to Online whenever this completion handler runs.
            _pageInfo.SiteStatus = OnlineState.Online;
            _pageInfo.PageStatus = OnlineState.Online;
            _pageInfo.DateLastCheck = DateTime.Now;
            _pageInfo.ContentType = this.ContentType;
            _pageInfo.HTTPResponseCode = this.HTTPResult;
            _pageInfo.PageLoadTime = this.Duration;
            // Fills Type with "website" only when no og:type meta tag stored a value first.
            _pageInfo.MetaData.SetValueIfMissing("Type", "website");

            // Hands the filled PageInfo over with the caller's Overwrite flag. The extracted HTML
            // must already be stored at this point, because the next lines drop the document.
            _pageParams.ExchangeUpdate.StartUpdateLink(_pageInfo, _pageParams.Overwrite, null);
            
            // Dispose of our data.
            _pageInfo = null;
            _htmlDocument = null;

            base.OnFetchComplete();
        }

        private void ContentExtractInitialise()
        {
            if (!_pageParams.IncludeContent)
                return;

            _htmlDocument = new HTMLDocument();
            HTMLDocumentBuilder documentBuilder = new HTMLDocumentBuilder(_htmlDocument);
            _contentAnalyser = new MetaContentAnalyser(documentBuilder);

            // Add
            this.AddProcessor(new MetaContentTagCount());
            this.AddProcessor(new MetaContentSize());
            this.AddProcessor(documentBuilder);
        }

        /// <summary>
        /// Serialises the built document to cleaned HTML. The analyser is disposed first. A node
        /// iterator then pumps the document, with a continue condition that is always true, through
        /// a content extractor whose FilterCleaner drops empty elements and comments. HTMLFormatter
        /// writes the resulting markup into the StringBuilder.
        /// </summary>
        private String ContentExtractComplete()
        {
            if (_htmlDocument == null)
                return String.Empty;

            StringBuilder sbOut = new StringBuilder();

            if (_contentAnalyser != null)
            {
                _contentAnalyser.Dispose();
                _contentAnalyser = null;
            }

            using (StringWriter twMarkUp = new StringWriter(sbOut))
            {
                HTMLNodeIterator nodeIterator = new HTMLNodeIterator(_htmlDocument);

                // Filter out the markup so we just have a clean HTML.
                HTMLFormatter formatter = new HTMLFormatter(twMarkUp);

                ExtractorContent extractorContent = new ExtractorContent(new FilterCleaner(formatter) { RemoveEmpty = true, RemoveComments = true});
                extractorContent.OnBegin(nodeIterator);
                nodeIterator.PumpProcessor(extractorContent, () => true);
                extractorContent.OnEnd(nodeIterator);
            }

            return sbOut.ToString();
        }
    }
}
