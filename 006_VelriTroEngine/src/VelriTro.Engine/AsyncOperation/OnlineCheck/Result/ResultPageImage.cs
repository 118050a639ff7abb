/*
 * Records the result of checking a page link whose body is an image, and sends it to the
 * ExchangeUpdate sink from PageInfoParams. On success, OnFetchInitialise creates a PageInfo.
 * OnFetchComplete first fills it with defaults, marking the site Online and the page Unknown. It
 * then tries to decode the detached body into a JPEG thumbnail. If decoding works, the page is
 * named from the URL, given a small HTML preview of a link wrapping the image, filled with
 * metadata and marked Online. The thumbnail is also sent as a separate ImageInfo. Either way the
 * PageInfo goes to StartUpdateLink with the Overwrite flag. The error class maps each
 * ResponseStatus onto separate site and page states.
 */
using WelmeLio.Core.Architecture.Logging;
using WelmeLio.Core.Architecture.Logging.Extentions;
using WelmeLio.Core.Text.Serialisation.Shared;
using WelmeLio.Core.WEB.Extensions;
using WelmeLio.Core.WEB.Location;
using WelmeLio.Core.WEB.Markup.HTML.Parsing;
using WelmeLio.Core.WEB.Markup.HTML.Constant;
using WelmeLio.Core.WEB.Markup.HTML.Elements;
using WelmeLio.Core.WEB.Markup.HTML.Formatting;
using WelmeLio.Core.WEB.Markup.HTML.Interface;
using WelmeLio.Core.WEBEngine.Versions.InternetFetch.Interface;
using WelmeLio.Core.WEBEngine.Versions.InternetFetch.Result.Fetch;
using WelmeLio.Core.WEBEngine.Versions.InternetFetch.Result.Shared;
using SkiaSharp;
using System;
using System.Drawing;
using System.IO;
using System.Text;
using VelriTro.Engine.AsyncOperation.GUIOperation;
using VelriTro.Engine.AsyncOperation.OnlineCheck.Extras;
using VelriTro.Storage.Contract.Constant;

namespace VelriTro.Engine.AsyncOperation.OnlineCheck.Result
{
    public class ResultPageImage : ResultFetchBinaryBuffer
    {
        /// <summary>
        /// Provides the ExchangeUpdate sink and the Overwrite flag passed to StartUpdateLink.
        /// </summary>
        private readonly PageInfoParams _pageParams;

        /// <summary>
        /// Per-fetch state, created at initialise and cleared after the hand-off in
        /// OnFetchComplete.
        /// </summary>
        private PageInfo _pageInfo;

        // ==================== Methods ==================== //

        public ResultPageImage(IResourceReader resourceReader, PageInfoParams pageParams) : base(resourceReader)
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

            base.OnFetchInitialise();
        }

        protected override void OnFetchComplete()
        {
            byte[] image = null;
            Size outSize = Size.Empty;

            if (EnableLogging)
            {
                AppLog.Output.WriteInformation($"Checked '{_pageInfo.PageUrl}'.", "Page Update");
            }

            // ==================== Parse Result ==================== //
            _pageInfo.SiteStatus = OnlineState.Online;
            // The page starts as Unknown and is promoted to Online only if the body decodes as an
            // image; the site counts as Online on this success path.
            _pageInfo.PageStatus = OnlineState.Unknown;
            _pageInfo.DateLastCheck = DateTime.Now;
            _pageInfo.ContentType = ContentType;
            _pageInfo.HTTPResponseCode = HTTPResult;
            _pageInfo.PageLoadTime = Duration;
            // Cleared up front so that a body that fails to decode leaves no preview content.
            _pageInfo.ContentHTML = null;

            // Detaches the downloaded bytes; the stream is disposed after decoding, whatever the
            // outcome.
            using (MemoryStream mem = DetatchBuffer())
            {
                if (mem != null)
                {
                    // Uses the same ProcessImage call as image downloads, but with a fixed JPEG
                    // format and a fixed size argument rather than values from parameters. outSize
                    // supplies the dimensions used in the description.
                    image = AsyncExchangeRead.ProcessImage(mem, ContentType, SKEncodedImageFormat.Jpeg, 128, out outSize);
                }
            }

            // ==================== Parse Image ==================== //
            if (image != null)
            {
                // Built from the requested URL, not ResponseURL, so the page name and preview
                // point at the link as requested.
                Url urlImage = new Url(URL);
                _pageInfo.PageName = urlImage.PageName();

                // ==================== Compile Content ==================== //
                _pageInfo.ContentHTML = CompileContent(urlImage);

                // ==================== Set Extra Values ==================== //
                _pageInfo.MetaData.SetValue("Description", $"{_pageInfo.ContentType} - {outSize.Width}x{outSize.Height}");
                // The description combines the content type with the decoded dimensions; for
                // example, a width of 640 and a height of 480 end it with "640x480". The Image
                // entry points at the page URL itself.
                _pageInfo.MetaData.SetValue("Image", URL);
                // Only fills Type when absent, keeping any type already recorded for the link.
                _pageInfo.MetaData.SetValueIfMissing("Type", "image");

                // ==================== Set Detected Headers ==================== //
                _pageInfo.PageStatus = OnlineState.Online;
                // Marks that page details were detected from the content, as with the feed-based
                // page check.
                _pageInfo.HeadDetected = true;

                // A separate record lets the image store receive the thumbnail bytes. Unlike
                // ResultImageDownload, no load time or size is set on it.
                ImageInfo imageInfo = new ImageInfo(URL, ResponseURL);

                // ==================== Update Icon ==================== //
                imageInfo.Image = image;
                imageInfo.DateLastCheck = DateTime.Now;

                _pageParams.ExchangeUpdate.StartUpdateImage(imageInfo);
            }

            // ==================== Update Page ==================== //
            _pageParams.ExchangeUpdate.StartUpdateLink(_pageInfo, _pageParams.Overwrite);
            // Sent whether or not decoding worked; a failed decode still reports the site Online
            // and the page Unknown.
            _pageInfo = null;

            base.OnFetchComplete();
        }


        // ==================== Internals ==================== //

        private string CompileContent(Url urlImage)
        {
            // Writes HTML into the builder through a StringWriter, calling OnBegin, AddImage and
            // OnEnd in that order. The builder is read only after the writer's using block ends.
            StringBuilder builder = new StringBuilder();
            using (StringWriter output = new StringWriter(builder))
            {
                HTMLParser parser = new HTMLParser();
                // Wraps an HTMLCompiler writing to the output with the basic style. The parser is
                // never fed input and is passed only as the context argument to each callback.
                HTMLStructure compiler = new HTMLStructure(new HTMLCompiler(output), HTMLStyles.GetBasicStyle);

                compiler.OnBegin(parser);
                AddImage(compiler, parser, urlImage);
                compiler.OnEnd(parser);
            }

            return builder.ToString();
        }

        /// <summary>
        /// Emits an anchor whose href is the image URL, wrapping an img with the same src and
        /// inline styling. The img is opened with the flag set to true and has no explicit close,
        /// while the anchor is opened with false and closed afterwards.
        /// </summary>
        public static void AddImage(IHTMLProcessor htmlProcessor, IHTMLParser htmlParser, Url urlImage)
        {
            HTMLElementOpen hrefProperty = new HTMLElementOpen(TagID.A);
            hrefProperty.ParsedParameters.SetValue("href", urlImage.ToString());
            htmlProcessor.OnOpenTag(htmlParser, hrefProperty, false);

            HTMLElementOpen propertyImage = new HTMLElementOpen(TagID.Img);
            propertyImage.ParsedParameters.SetValue("src", urlImage.ToString());
            propertyImage.ParsedParameters.SetValue("style", "display: block; margin: 10px auto 10px auto; max-width: 85%; height: auto; border: 1px solid #ddd; border-radius: 4px; padding: 5px; ");
            htmlProcessor.OnOpenTag(htmlParser, propertyImage, true);

            // Built from the opening element so the close tag matches the anchor opened above.
            htmlProcessor.OnCloseTag(htmlParser, hrefProperty.CreateClose());
        }
    }


    /// <summary>
    /// Reports a failed page check: it builds a fresh PageInfo at completion, maps the
    /// ResponseStatus to site and page states, stamps the check time and HTTP code, and sends the
    /// record through StartUpdateLink with the same Overwrite flag.
    /// </summary>
    public class ResultPageError : ResultError
    {
        private readonly PageInfoParams _pageParams;

        private PageInfo _pageInfo;

        // ==================== Methods ==================== //

        internal ResultPageError(IResourceReader resourceReader, Exception expError, ResponseStatus responseStatus, PageInfoParams pageParams) : base(resourceReader, expError, responseStatus)
        {
            _pageParams = pageParams;
        }

        protected override void OnFetchComplete()
        {
            _pageInfo = new PageInfo(URL, ResponseURL);

            // ==================== Parse Result ==================== //
            ProcessError(Status);
            // Set after the status mapping, before the hand-off.
            _pageInfo.DateLastCheck = DateTime.Now;
            _pageInfo.HTTPResponseCode = HTTPResult;

            // ==================== Update Page ==================== //
            _pageParams.ExchangeUpdate.StartUpdateLink(_pageInfo, _pageParams.Overwrite);
            _pageInfo = null;
        }

        private void ProcessError(ResponseStatus responseStatus)
        {
            // Tracks two separate states: whether the site answered and whether this page is
            // usable. For example, ClientError gives site Online and page Offline, ClientTimedOut
            // gives both Offline, and ProtocolError gives both Missing. Unlisted statuses leave
            // the constructor values.
            switch (responseStatus)
            {
                case ResponseStatus.Success:
                    _pageInfo.SiteStatus = OnlineState.Online;
                    _pageInfo.PageStatus = OnlineState.Online;
                    break;
                case ResponseStatus.Redirect:
                    _pageInfo.SiteStatus = OnlineState.Online;
                    _pageInfo.PageStatus = OnlineState.Online;
                    break;
                case ResponseStatus.ClientFail:
                    _pageInfo.SiteStatus = OnlineState.Online;
                    _pageInfo.PageStatus = OnlineState.Online;
                    break;
                case ResponseStatus.ClientError:
                    _pageInfo.SiteStatus = OnlineState.Online;
                    _pageInfo.PageStatus = OnlineState.Offline;
                    break;
                case ResponseStatus.ClientTimedOut:
                    _pageInfo.SiteStatus = OnlineState.Offline;
                    _pageInfo.PageStatus = OnlineState.Offline;
                    break;
                case ResponseStatus.ClientAbortedByServer:
                    _pageInfo.SiteStatus = OnlineState.Online;
                    _pageInfo.PageStatus = OnlineState.Offline;
                    break;
                case ResponseStatus.ProtocolToDo:
                    _pageInfo.SiteStatus = OnlineState.Online;
                    _pageInfo.PageStatus = OnlineState.Unknown;
                    break;
                case ResponseStatus.ProtocolError:
                    _pageInfo.SiteStatus = OnlineState.Missing;
                    _pageInfo.PageStatus = OnlineState.Missing;
                    break;
                case ResponseStatus.ProtocolUnknown:
                    _pageInfo.SiteStatus = OnlineState.Offline;
                    _pageInfo.PageStatus = OnlineState.Offline;
                    break;
                case ResponseStatus.ConnectionNotSecure:
                    _pageInfo.SiteStatus = OnlineState.Online;
                    _pageInfo.PageStatus = OnlineState.Unknown;
                    break;
                case ResponseStatus.ConnectionClosed:
                    _pageInfo.SiteStatus = OnlineState.Unknown;
                    _pageInfo.PageStatus = OnlineState.Unknown;
                    break;
                case ResponseStatus.ConnectionFailure:
                    _pageInfo.SiteStatus = OnlineState.Offline;
                    _pageInfo.PageStatus = OnlineState.Offline;
                    break;
            }

            // ==================== Log Appropriately ==================== //
            if ((Error != null) && (EnableLogging))
            {
                // Logs only when an exception was captured and logging is enabled.
                AppLog.Output.WriteError($"Error '{_pageInfo.PageUrl}' - {Error.Message}", "Page Update");
            }
        }
    }
}
