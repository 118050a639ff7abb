/*
 * Turns a finished image download into an ImageInfo record for the ExchangeUpdate sink in the
 * caller's ImageInfoParams. On success, the ImageInfo is created at initialise. At completion the
 * downloaded buffer is detached and converted by AsyncExchangeRead.ProcessImage using the
 * requested thumbnail format and size. The record is then stamped with the check time, load
 * duration and resulting dimensions. The error class sends a record carrying only the URLs and the
 * check time.
 */
using WelmeLio.Core.Architecture.Logging;
using WelmeLio.Core.Architecture.Logging.Extentions;
using WelmeLio.Core.WEB.Extensions;
using WelmeLio.Core.WEBEngine.Versions.InternetFetch.Interface;
using WelmeLio.Core.WEBEngine.Versions.InternetFetch.Result.Fetch;
using WelmeLio.Core.WEBEngine.Versions.InternetFetch.Result.Shared;
using System;
using System.Drawing;
using System.IO;
using VelriTro.Engine.AsyncOperation.GUIOperation;
using VelriTro.Engine.AsyncOperation.OnlineCheck.Extras;

namespace VelriTro.Engine.AsyncOperation.OnlineCheck.Result
{
    public class ResultImageDownload : ResultFetchBinaryBuffer
    {
        private readonly ImageInfoParams _iconParams;

        /// <summary>
        /// Created in OnFetchInitialise and filled and sent in OnFetchComplete.
        /// </summary>
        private ImageInfo _iconInfo;

        // ==================== Methods ==================== //

        public ResultImageDownload(IResourceReader resourceReader, ImageInfoParams iconParams) : base(resourceReader)
        {
            _iconParams = iconParams;
        }

        protected override void OnFetchInitialise()
        {
            _iconInfo = new ImageInfo(URL, ResponseURL);
            if (EnableLogging)
            {
                AppLog.Output.WriteInformation($"Checking '{URL}'.", "Image Update");
            }

            base.OnFetchInitialise();
        }

        protected override void OnFetchComplete()
        {
            Size outSize = Size.Empty;

            // The buffer is detached from the fetch result and the stream is disposed once
            // processing ends.
            using (MemoryStream mem = DetatchBuffer())
            {
                // With no buffer, Image is left unset, the download is logged as invalid and Size
                // stays Size.Empty.
                if (mem != null)
                {
                    // outSize receives the dimensions ProcessImage reports and is stored on the
                    // record below.
                    _iconInfo.Image = AsyncExchangeRead.ProcessImage(mem, ContentType, _iconParams.ThumbFormat, _iconParams.ThumbSize, out outSize);
                }
            }

            if (EnableLogging)
            {
                if (_iconInfo.Image != null)
                {
                    AppLog.Output.WriteInformation($"Downloaded image '{URL}'.", "Image Update");
                }
                else
                {
                    AppLog.Output.WriteInformation($"Invalid image '{URL}'.", "Image Update");
                }
            }

            _iconInfo.DateLastCheck = DateTime.Now;
            _iconInfo.ImageLoadTime = Duration;
            // Stays Size.Empty when no buffer was available.
            _iconInfo.Size = outSize;

            _iconParams.ExchangeUpdate.StartUpdateImage(_iconInfo);
            base.OnFetchComplete();
        }
    }

    public class ResultImageError : ResultError
    {
        private readonly ImageInfoParams _iconParams;

        private ImageInfo _iconInfo;

        // ==================== Methods ==================== //

        internal ResultImageError(IResourceReader resourceReader, Exception expError, ResponseStatus responseStatus, ImageInfoParams iconParams) : base(resourceReader, expError, responseStatus)
        {
            _iconParams = iconParams;
        }

        protected override void OnFetchComplete()
        {
            // No image data exists on this path, so the record carries only the URLs and the check
            // time.
            _iconInfo = new ImageInfo(URL, ResponseURL);

            // ==================== Update Icon ==================== //
            _iconInfo.DateLastCheck = DateTime.Now;

            _iconParams.ExchangeUpdate.StartUpdateImage(_iconInfo);
            _iconInfo = null;
        }
    }
}
