/*
 * Turns a finished feed download into a FeedInfo record and hands it to the ExchangeUpdate sink in
 * the caller's FeedInfoParams. On the success path, OnFetchInitialise creates the FeedInfo. It
 * registers an XML feed parser only when the content type could be a feed. OnFetchComplete then
 * reads the parser's result, derives the status, stamps the check time, content type and duration,
 * and passes the record on. The error path creates its FeedInfo at completion instead and derives
 * the status from the ResponseStatus alone. Both classes clear their per-fetch field once the
 * record has been handed off.
 */
using WelmeLio.Core.Architecture.Logging;
using WelmeLio.Core.Architecture.Logging.Extentions;
using WelmeLio.Core.WEB.Extensions;
using WelmeLio.Core.WEB.RSS.Parser;
using WelmeLio.Core.WEBEngine.Versions.InternetFetch.Interface;
using WelmeLio.Core.WEBEngine.Versions.InternetFetch.Result.Process;
using WelmeLio.Core.WEBEngine.Versions.InternetFetch.Result.Shared;
using System;
using VelriTro.Engine.AsyncOperation.OnlineCheck.Extras;
using VelriTro.Storage.Contract.Constant;

namespace VelriTro.Engine.AsyncOperation.OnlineCheck.Result
{
    public class ResultFeedDownload : ResultProcessXMLList
    {
        /// <summary>
        /// Supplied by the creator; its ExchangeUpdate receives the finished FeedInfo.
        /// </summary>
        private readonly FeedInfoParams _feedParams;

        /// <summary>
        /// Per-fetch state: created in OnFetchInitialise and set back to null after the hand-off in
        /// OnFetchComplete.
        /// </summary>
        private FeedInfo _feedInfo;

        /// <summary>
        /// Assigned only when the content type check passes in OnFetchInitialise, so it stays null
        /// for non-feed responses.
        /// </summary>
        private XMLFeedParser _feedParser;

        // ==================== Methods ==================== //

        internal ResultFeedDownload(IResourceReader resourceReader, FeedInfoParams feedParams) : base(resourceReader)
        {
            _feedParams = feedParams;
        }

        protected override void OnFetchInitialise()
        {
            // Created before the content-type check so both branches can log the feed URL and
            // completion always has a record to fill.
            _feedInfo = new FeedInfo(URL, ResponseURL);

            // Only a response that could be a feed gets a parser; any other body is fetched
            // without one and later reported with Error status.
            if (ContentType.CouldBeFeed(true))
            {
                if (EnableLogging)
                {
                    AppLog.Output.WriteInformation($"Fetching '{_feedInfo.FeedUrl}'.", "Feed Update");
                }

                _feedParser = new XMLFeedParser();
                // The parser is added before the base initialisation runs.
                AddProcessor(_feedParser);
            }
            else
            {
                if (EnableLogging)
                {
                    AppLog.Output.WriteInformation($"Link '{_feedInfo.FeedUrl}' is not a feed.", "Feed Update");
                }
            }

            base.OnFetchInitialise();
        }

        protected override void OnFetchComplete()
        {
            // Must match the check in OnFetchInitialise, because _feedParser is only non-null when
            // that check passed there.
            if (ContentType.CouldBeFeed(true))
            {
                if (EnableLogging)
                {
                    AppLog.Output.WriteInformation($"Fetched '{_feedInfo.FeedUrl}'.", "Feed Update");
                }

                // FeedResult may be null when nothing parsed; FeedData then stays null and the
                // status below becomes Error.
                _feedInfo.FeedData = _feedParser.FeedResult?.ToFeed();
            }
            else
            {
                _feedInfo.FeedData = null;
            }

            // Status depends only on whether feed data was produced: a non-feed content type or a
            // failed parse gives Error, and any parsed feed gives Online.
            _feedInfo.FeedStatus = _feedInfo.FeedData == null ? ActiveLocationState.Error : ActiveLocationState.Online;
            _feedInfo.DateLastCheck = DateTime.Now;
            _feedInfo.ContentType = ContentType;
            _feedInfo.FeedLoadTime = Duration;

            // Ownership passes to the updater; the field is cleared so this result holds no
            // reference to the record.
            _feedParams.ExchangeUpdate.StartUpdateFeed(_feedInfo);
            _feedInfo = null;
            base.OnFetchComplete();
        }
    }

    /// <summary>
    /// Reports a failed feed fetch: it builds a fresh FeedInfo at completion, maps the
    /// ResponseStatus to a FeedStatus, stamps the check time and sends the record to the same
    /// StartUpdateFeed sink as a successful download.
    /// </summary>
    public class ResultFeedError : ResultError
    {
        private readonly FeedInfoParams _feedParams;

        private FeedInfo _feedInfo;

        // ==================== Methods ==================== //

        internal ResultFeedError(IResourceReader resourceReader, Exception expError, ResponseStatus responseStatus, FeedInfoParams feedParams) : base(resourceReader, expError, responseStatus)
        {
            _feedParams = feedParams;
        }

        protected override void OnFetchComplete()
        {
            _feedInfo = new FeedInfo(URL, ResponseURL);

            // Sets the status before the check time and before the hand-off, so the updater
            // receives a complete record.
            ProcessError(Status);
            _feedInfo.DateLastCheck = DateTime.Now;

            _feedParams.ExchangeUpdate.StartUpdateFeed(_feedInfo);
            _feedInfo = null;
        }

        private void ProcessError(ResponseStatus responseStatus)
        {
            // Maps each response status to a feed state. For example, ClientTimedOut gives Error
            // and ConnectionClosed gives TimedOut. Any status not listed leaves FeedStatus at
            // whatever the FeedInfo constructor set.
            switch (responseStatus)
            {
                case ResponseStatus.Success:
                    _feedInfo.FeedStatus = ActiveLocationState.Online;
                    break;
                case ResponseStatus.Redirect:
                    _feedInfo.FeedStatus = ActiveLocationState.Online;
                    break;
                case ResponseStatus.ClientFail:
                    _feedInfo.FeedStatus = ActiveLocationState.Online;
                    break;
                case ResponseStatus.ClientError:
                    _feedInfo.FeedStatus = ActiveLocationState.Error;
                    break;
                case ResponseStatus.ClientTimedOut:
                    _feedInfo.FeedStatus = ActiveLocationState.Error;
                    break;
                case ResponseStatus.ClientAbortedByServer:
                    _feedInfo.FeedStatus = ActiveLocationState.Error;
                    break;
                case ResponseStatus.ProtocolToDo:
                    _feedInfo.FeedStatus = ActiveLocationState.TimedOut;
                    break;
                case ResponseStatus.ProtocolError:
                    _feedInfo.FeedStatus = ActiveLocationState.Resolved;
                    break;
                case ResponseStatus.ProtocolUnknown:
                    _feedInfo.FeedStatus = ActiveLocationState.Error;
                    break;
                case ResponseStatus.ConnectionNotSecure:
                    _feedInfo.FeedStatus = ActiveLocationState.TimedOut;
                    break;
                case ResponseStatus.ConnectionClosed:
                    _feedInfo.FeedStatus = ActiveLocationState.TimedOut;
                    break;
                case ResponseStatus.ConnectionFailure:
                    _feedInfo.FeedStatus = ActiveLocationState.Error;
                    break;
            }

            // ==================== Log Appropriately ==================== //
            if ((Error != null) && (EnableLogging))
            {
                // Logs only when an exception was captured and logging is on. It uses FeedUrl, so
                // it must run after _feedInfo is created.
                AppLog.Output.WriteError($"Error '{_feedInfo.FeedUrl}' - {Error.Message}", "Feed Update");
            }
        }
    }
}
