/*
 * Records the result of checking a page link whose body parses as an XML feed, and sends it to the
 * ExchangeUpdate sink in PageInfoParams. OnFetchInitialise creates a PageInfo and always registers
 * an XML feed parser. OnFetchComplete marks the site and page Online and stamps the fetch details.
 * When the parser produced a feed, it takes the page name and metadata from the feed and compiles
 * an HTML listing of its items. It also records an rss+xml content type when the server's type was
 * not a feed type. The PageInfo is then passed to StartUpdateLink with the Overwrite flag.
 */
using WelmeLio.Core.Architecture.Logging;
using WelmeLio.Core.Architecture.Logging.Extentions;
using WelmeLio.Core.Text.Serialisation.Shared;
using WelmeLio.Core.WEB.Common.MIMETypes;
using WelmeLio.Core.WEB.Extensions;
using WelmeLio.Core.WEB.Markup.HTML.Parsing;
using WelmeLio.Core.WEB.Markup.HTML.Constant;
using WelmeLio.Core.WEB.Markup.HTML.Elements;
using WelmeLio.Core.WEB.Markup.HTML.Formatting;
using WelmeLio.Core.WEB.Markup.HTML.Interface;
using WelmeLio.Core.WEB.RSS.Model;
using WelmeLio.Core.WEB.RSS.Parser;
using WelmeLio.Core.WEBEngine.Versions.InternetFetch.Interface;
using WelmeLio.Core.WEBEngine.Versions.InternetFetch.Result.Process;
using System;
using System.IO;
using System.Text;
using VelriTro.Engine.AsyncOperation.OnlineCheck.Extras;
using VelriTro.Storage.Contract.Constant;

namespace VelriTro.Engine.AsyncOperation.OnlineCheck.Result
{
    public class ResultPageXML : ResultProcessXMLList
    {
        private readonly PageInfoParams _pageParams;

        private PageInfo _pageInfo;

        /// <summary>
        /// Always assigned in OnFetchInitialise, so OnFetchComplete reads it without a null check.
        /// </summary>
        private XMLFeedParser _feedParser;

        // ==================== Methods ==================== //

        internal ResultPageXML(IResourceReader resourceReader, PageInfoParams pageParams) : base(resourceReader)
        {
            _pageParams = pageParams;
        }

        protected override void OnFetchInitialise()
        {
            _pageInfo = new PageInfo(URL, ResponseURL);

            if (EnableLogging)
            {
                AppLog.Output.WriteInformation($"Checking '{_pageInfo.PageUrl}'.", "Page Update");
            }

            // ==================== Create and Assign Parsers ==================== //
            _feedParser = new XMLFeedParser();

            // Registered unconditionally, unlike the feed download path, which depends on the
            // content type.
            AddProcessor(_feedParser);

            base.OnFetchInitialise();
        }

        protected override void OnFetchComplete()
        {
            Feed feed = null;

            if (EnableLogging)
            {
                AppLog.Output.WriteInformation($"Checked '{_pageInfo.PageUrl}'.", "Page Update");
            }

            // ==================== Parse Result ==================== //
            _pageInfo.SiteStatus = OnlineState.Online;
            // Both states are Online whether or not a feed is parsed; only the name, metadata,
            // preview and detected flag depend on the feed.
            _pageInfo.PageStatus = OnlineState.Online;
            _pageInfo.DateLastCheck = DateTime.Now;
            _pageInfo.ContentType = ContentType;
            _pageInfo.HTTPResponseCode = HTTPResult;
            _pageInfo.PageLoadTime = Duration;
            _pageInfo.ContentHTML = null;


            // Null when the parser produced no result, in which case only the fields set above are
            // sent.
            feed = _feedParser.FeedResult?.ToFeed();
            if (feed != null)
            {
                _pageInfo.PageName = feed.Title;
                _pageInfo.MetaData.SetValue("Description", feed.Description);
                _pageInfo.MetaData.SetValue("Rss", URL);
                // Only sets Type when absent, so a type already recorded for the link is kept.
                _pageInfo.MetaData.SetValueIfMissing("Type", "blog");

                // ==================== Compile Content ==================== //
                _pageInfo.ContentHTML = CompileContent(feed);

                // ==================== Set Detected Headers ==================== //
                if (!ContentType.IsFeed())
                {
                    // A feed served under a non-feed content type is recorded with an rss+xml type
                    // instead.
                    _pageInfo.ContentType = new MIMEType(default(FileDisposition), "rss+xml");
                }

                _pageInfo.HeadDetected = true;
            }

            // ==================== Update Page ==================== //
            _pageParams.ExchangeUpdate.StartUpdateLink(_pageInfo, _pageParams.Overwrite);
            _pageInfo = null;

            base.OnFetchComplete();
        }


        // ==================== Internals ==================== //

        private string CompileContent(Feed feed)
        {
            // Emits one block per feed item between OnBegin and OnEnd; a feed with no items
            // produces only the begin and end output.
            StringBuilder builder = new StringBuilder();
            using (StringWriter output = new StringWriter(builder))
            {
                HTMLParser parser = new HTMLParser();
                HTMLStructure compiler = new HTMLStructure(new HTMLCompiler(output), HTMLStyles.GetBasicStyle);

                compiler.OnBegin(parser);
                foreach (FeedItem item in feed.Items)
                {
                    AddFeedItem(compiler, parser, item);
                }
                compiler.OnEnd(parser);
            }

            return builder.ToString();
        }

        /// <summary>
        /// Emits a div holding a link whose href is the item's Link and whose text is its Title. An
        /// indented paragraph with the item's Description follows as a sibling after the div, not
        /// inside it.
        /// </summary>
        public static void AddFeedItem(IHTMLProcessor htmlProcessor, IHTMLParser htmlParser, FeedItem feedItem)
        {
            HTMLElementOpen div = new HTMLElementOpen(TagID.Div);
            htmlProcessor.OnOpenTag(htmlParser, div, false);

            HTMLElementOpen header = new HTMLElementOpen(TagID.A);
            header.ParsedParameters.SetValue("href", feedItem.Link);
            htmlProcessor.OnOpenTag(htmlParser, header, false);

            htmlProcessor.OnTextBlock(htmlParser, new HTMLElementText(feedItem.Title));

            // Closes the anchor before the div so the tags nest correctly.
            htmlProcessor.OnCloseTag(htmlParser, header.CreateClose());
            htmlProcessor.OnCloseTag(htmlParser, div.CreateClose());

            // ==================== Create P Element ==================== //
            HTMLElementOpen paragraph = new HTMLElementOpen(TagID.P);
            paragraph.ParsedParameters.SetValue("style", "margin-left: 20px;");
            htmlProcessor.OnOpenTag(htmlParser, paragraph, false);

            htmlProcessor.OnTextBlock(htmlParser, new HTMLElementText(feedItem.Description));

            htmlProcessor.OnCloseTag(htmlParser, paragraph.CreateClose());
        }
    }
}
