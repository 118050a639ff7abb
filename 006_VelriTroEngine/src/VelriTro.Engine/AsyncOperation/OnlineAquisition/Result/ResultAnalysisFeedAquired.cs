/*
 * Builds a PageInfo summary from a fetched feed. OnFetchInitialise creates the PageInfo and
 * registers an XMLFeedParser as a processor before the base setup runs. OnFetchComplete records
 * status, timing and response fields, then takes the title and description if the parser produced
 * a feed. PageInfo is null until initialise has run.
 */
using WelmeLio.Core.Architecture.Logging;
using WelmeLio.Core.Architecture.Logging.Extentions;
using WelmeLio.Core.Text.Serialisation.Collections.ValueBag;
using WelmeLio.Core.WEB.Extensions;
using WelmeLio.Core.WEB.Markup.XML.Interface;
using WelmeLio.Core.WEB.RSS.Model;
using WelmeLio.Core.WEB.RSS.Parser;
using WelmeLio.Core.WEBEngine.Versions.InternetFetch.Interface;
using WelmeLio.Core.WEBEngine.Versions.InternetFetch.Result.Process;
using System;
using VelriTro.Engine.AsyncOperation.OnlineAquisition.Extras;
using VelriTro.Engine.AsyncOperation.OnlineAquisition.Interface;
using VelriTro.Engine.AsyncOperation.OnlineCheck.Extras;
using VelriTro.Storage.Contract.Constant;

namespace VelriTro.Engine.AsyncOperation.OnlineAquisition.Result
{
    /// <summary>
    /// Represents the results of a resource fetch for a feed.
    /// </summary>
    public class ResultAnalysisFeedAquired : ResultProcessXMLList, IResultAnalysisAquired
    {
        private readonly AquisitionParams _aquisitionParams;

        /// <summary>
        /// Null before OnFetchInitialise, and filled in during OnFetchComplete.
        /// </summary>
        private PageInfo _pageInfo;

        private XMLFeedParser _feedParser;

        internal ResultAnalysisFeedAquired(IResourceReader resourceReader, AquisitionParams aquisitionParams) : base(resourceReader)
        {
            _aquisitionParams = aquisitionParams;
        }

        public PageInfo PageInfo
        {
            get { return _pageInfo; }
        }

        protected override void OnFetchInitialise()   
        {
            _pageInfo = new PageInfo(URL, ResponseURL);

            if (EnableLogging)
            {
                AppLog.Output.WriteInformation("Checking '" + _pageInfo.PageUrl + "'.", "Page Update");
            }

            _feedParser = new XMLFeedParser();
            // Registered before base.OnFetchInitialise is called.
            AddProcessor(_feedParser);

            base.OnFetchInitialise();
        }

        protected override void OnFetchComplete()
        {
            Feed feedInfo = null;

            if (EnableLogging)
            {
                AppLog.Output.WriteInformation("Checked '" + _pageInfo.PageUrl + "'.", "Page Update");
            }
            
            // The site is Active because a response arrived. The page starts as Incomplete and
            // becomes Active only when a feed is parsed below.
            _pageInfo.SiteStatus = OnlineState.Active;
            _pageInfo.PageStatus = OnlineState.Incomplete;
            _pageInfo.DateLastCheck = DateTime.Now;
            _pageInfo.ContentType = ContentType;

            _pageInfo.HTTPResponseCode = HTTPResult;
            _pageInfo.PageLoadTime = Duration;

            // Sets "blog" only when Type is absent, so a Type already in MetaData is kept.
            _pageInfo.MetaData.SetValueIfMissing("Type", "blog");

            // If FeedResult is null or ToFeed returns null, the page stays Incomplete, with no
            // name and no description.
            if ((feedInfo = _feedParser.FeedResult?.ToFeed()) != null)
            {
                _pageInfo.PageName = feedInfo.Title;
                _pageInfo.MetaData.SetValue("Description", feedInfo.Description);
                _pageInfo.PageStatus = OnlineState.Active;
                _pageInfo.HeadDetected = true;
            }

            base.OnFetchComplete();
        }
    }
}
