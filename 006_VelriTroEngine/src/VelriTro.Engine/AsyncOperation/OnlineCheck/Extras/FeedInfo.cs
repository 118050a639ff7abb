/*
 * Holds what a check found for one feed. The requested URL and the URL the response came from are
 * fixed at construction, while status, content type, load time, check time and the parsed Feed are
 * assigned afterwards.
 */
using System;
using WelmeLio.Core.WEB.Common.MIMETypes;
using WelmeLio.Core.WEB.RSS.Model;
using VelriTro.Storage.Contract.Constant;

namespace VelriTro.Engine.AsyncOperation.OnlineCheck.Extras
{
    public class FeedInfo
    {
        private readonly String _feedURL;
        private readonly String _responseURL;

        public FeedInfo(String feedUrl, String responseUrl)
        {
            _feedURL = feedUrl;
            _responseURL = responseUrl;
        }

        public String FeedUrl => _feedURL;

        public String ResponseUrl => _responseURL;

        public ActiveLocationState FeedStatus { get; set; }

        public MIMEType ContentType { get; set; }

        public Int32? FeedLoadTime { get; set; }

        public DateTime DateLastCheck { get; set; }

        public Feed FeedData { get; set; }
    }
}
