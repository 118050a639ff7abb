/*
 * Collects the links from a fetched HTML page. A ResourceExtractorLink, built with the shared MIME
 * map and URLHelper.FilterSpecialLink, is added as a processor. On completion its Links are copied
 * into the Links property and the extractor is released. Links is null until completion.
 */
using WelmeLio.Core.WEB.Common;
using WelmeLio.Core.WEB.Markup.HTML.Extraction.Model;
using WelmeLio.Core.WEB.Markup.HTML.Extraction.Resource;
using WelmeLio.Core.WEBEngine.Versions.InternetFetch.Interface;
using WelmeLio.Core.WEBEngine.Versions.InternetFetch.Result.Process;
using VelriTro.Engine.AsyncOperation.OnlineAquisition.Extras;

namespace VelriTro.Engine.AsyncOperation.OnlineAquisition.Result
{
    /// <summary>
    /// Represents the results of a resource fetch that contain HTML.
    /// </summary>
    public class ResultLinksAquired : ResultProcessHTMLList
    {
        private readonly AquisitionParams _aquisitionParams;

        private ResourceExtractorLink _resourceExtractor;
        private LinkCollection _linkCollection;

        internal ResultLinksAquired(IResourceReader resourceReader, AquisitionParams aquisitionParams) : base(resourceReader)
        {
            _aquisitionParams = aquisitionParams;
        }

        public LinkCollection Links
        {
            get { return _linkCollection; }
        }

        protected override void OnFetchInitialise()
        {
            _resourceExtractor = new ResourceExtractorLink(_aquisitionParams.MIMETypes, URLHelper.FilterSpecialLink);
            // The base address is the requested URL, whereas ResultDisplayPageAquired uses the
            // response URL.
            _resourceExtractor.BaseAddress = URL;
            // Cleared at initialise, so Links reads null until completion assigns it.
            _linkCollection = null;

            AddProcessor(_resourceExtractor);

            base.OnFetchInitialise();
        }

        protected override void OnFetchComplete()
        {
            _linkCollection = _resourceExtractor.Links;
            
            // The extractor is released after its Links reference is taken, and the collection
            // stays reachable through Links.
            _resourceExtractor = null;
        }
    }
}
