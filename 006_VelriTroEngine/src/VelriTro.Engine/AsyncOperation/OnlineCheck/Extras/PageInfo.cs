/*
 * Collects everything one page check finds. The requested and response URLs are fixed at
 * construction. PageInfoProcessor fills the head and body flags, title, feed links, metadata and
 * link data while the HTML is parsed. ResultPageHTML then sets status, content type, HTTP code,
 * load time, check time and the extracted HTML before handing the object to an
 * AsyncExchangeUpdate.
 */
using System;
using System.Net;
using WelmeLio.Core.Text.Serialisation.Collections.ValueBag;
using WelmeLio.Core.WEB.Common.MIMETypes;
using WelmeLio.Core.WEB.Markup.HTML.Extraction.Model;
using VelriTro.Storage.Contract.Constant;

namespace VelriTro.Engine.AsyncOperation.OnlineCheck.Extras
{
    public class PageInfo
    {
        private readonly String _pageURL;
        private readonly String _responseURL;
        private LinkCollection _feedLinks;
        private NameValueStringBag _dictMetaData;
        private NameValueStringBag _dictLinkData;

        public PageInfo(String pageUrl, String responseUrl)
        {
            _pageURL = pageUrl;
            _responseURL = responseUrl;
        }

        public String PageUrl => _pageURL;

        public string ResponseUrl => _responseURL;

        public bool HeadDetected { get; set; }

        public bool BodyDetected { get; set; }

        public OnlineState SiteStatus { get; set; }

        public OnlineState PageStatus { get; set; }

        public String PageName { get; set; }

        public MIMEType ContentType { get; set; }

        public HttpStatusCode? HTTPResponseCode { get; set; }

        public Int32? PageLoadTime { get; set; }

        public DateTime DateLastCheck { get; set; }

        public String ContentHTML { get; set; }

        /// <summary>
        /// Created on first read, so the getter never returns null and callers can add entries
        /// without checking; a page that never touches it keeps the field null.
        /// </summary>
        public LinkCollection FeedLinks
        {
            get
            {
                if (_feedLinks == null)
                    _feedLinks = new LinkCollection();

                return _feedLinks;
            }
        }

        /// <summary>
        /// Uses the same lazy creation as FeedLinks; PageInfoProcessor writes meta tag values here
        /// under its own fixed key names.
        /// </summary>
        public NameValueStringBag MetaData
        {
            get
            {
                if ( _dictMetaData == null )
                    _dictMetaData = new NameValueStringBag();

                return _dictMetaData;
            }
        }

        public NameValueStringBag LinkData
        {
            get
            {
                if ( _dictLinkData == null )
                    _dictLinkData = new NameValueStringBag();

                return _dictLinkData;
            }
        }
    }
}
