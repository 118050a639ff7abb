/*
 * Buffers an image response, then on completion re-encodes it as a JPEG through ProcessImage and
 * records the image's name, size and URL in a PageInfo. No processor is added; the base result
 * collects the raw bytes. The page becomes Active only when encoding returns bytes, and otherwise
 * stays Incomplete with no name. The encoded bytes are used only as a success test and are not
 * kept.
 */
using WelmeLio.Core.Architecture.Logging;
using WelmeLio.Core.Architecture.Logging.Extentions;
using WelmeLio.Core.Text.Serialisation.Collections.ValueBag;
using WelmeLio.Core.WEB.Extensions;
using WelmeLio.Core.WEB.Location;
using WelmeLio.Core.WEBEngine.Versions.InternetFetch.Interface;
using WelmeLio.Core.WEBEngine.Versions.InternetFetch.Result.Fetch;
using SkiaSharp;
using System;
using System.Drawing;
using VelriTro.Engine.AsyncOperation.OnlineAquisition.Extras;
using VelriTro.Engine.AsyncOperation.OnlineAquisition.Interface;
using VelriTro.Engine.AsyncOperation.OnlineCheck.Extras;
using static VelriTro.Engine.AsyncOperation.GUIOperation.AsyncExchangeRead;

namespace VelriTro.Engine.AsyncOperation.OnlineAquisition.Result
{
    /// <summary>
    /// Represents the results of a resource fetch for an image.
    /// </summary>
    public class ResultAnalysisImageAquired : ResultFetchBinaryBuffer, IResultAnalysisAquired
    {
        private readonly AquisitionParams _aquisitionParams;

        private PageInfo _pageInfo;

        internal ResultAnalysisImageAquired(IResourceReader resourceReader, AquisitionParams aquisitionParams) : base(resourceReader)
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

            base.OnFetchInitialise();
        }

        protected override void OnFetchComplete()
        {
            byte[] image = null;
            // Stays Size.Empty, 0x0, when there is no buffer to encode.
            Size bitmapSize = Size.Empty;

            if (EnableLogging)
            {
                AppLog.Output.WriteInformation("Checked '" + _pageInfo.PageUrl + "'.", "Page Update");
            }

            _pageInfo.SiteStatus = VelriTro.Storage.Contract.Constant.OnlineState.Active;
            _pageInfo.PageStatus = VelriTro.Storage.Contract.Constant.OnlineState.Incomplete;
            _pageInfo.DateLastCheck = DateTime.Now;
            _pageInfo.ContentType = ContentType;

            _pageInfo.HTTPResponseCode = HTTPResult;
            _pageInfo.PageLoadTime = Duration;

            // The using block disposes the detached buffer once encoding is done.
            using (var buffer = DetatchBuffer())
            {
                if (buffer != null)
                {
                    // ProcessImage fills bitmapSize, which feeds the Description below.
                    image = ProcessImage(buffer, ContentType, SKEncodedImageFormat.Jpeg, 128, out bitmapSize);
                }
            }

            // A null image, whether from a missing buffer or a null return from ProcessImage,
            // leaves the page Incomplete with no name or description.
            if (image != null)
            {
                // The name is taken from the response URL, while the Image entry below stores the
                // requested URL.
                Url urlFetched = new Url(_pageInfo.ResponseUrl);

                _pageInfo.PageName = urlFetched.PageName();
                // For example, a content type of image/png and a 640 by 480 bitmap give "image/png
                // - 640x480".
                _pageInfo.MetaData.SetValue("Description", $"{_pageInfo.ContentType} - {bitmapSize.Width}x{bitmapSize.Height}");
                _pageInfo.MetaData.SetValue("Image", URL);

                _pageInfo.MetaData.SetValueIfMissing("Type", "image");
                _pageInfo.PageStatus = VelriTro.Storage.Contract.Constant.OnlineState.Active;
                _pageInfo.HeadDetected = true;                
            }

            base.OnFetchComplete();
        }
    }
}
