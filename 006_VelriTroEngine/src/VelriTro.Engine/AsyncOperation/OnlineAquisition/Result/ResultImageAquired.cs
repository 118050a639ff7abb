/*
 * Buffers an image response and, once it completes, re-encodes it as a PNG through ProcessImage,
 * exposing the bytes as Image. Unlike ResultAnalysisImageAquired, it records no page info and
 * discards the bitmap size.
 */
using WelmeLio.Core.WEB.Extensions;
using WelmeLio.Core.WEB.Markup.HTML.Interface;
using WelmeLio.Core.WEBEngine.Versions.InternetFetch.Interface;
using WelmeLio.Core.WEBEngine.Versions.InternetFetch.Result.Fetch;
using SkiaSharp;
using System;
using System.Drawing;
using VelriTro.Engine.AsyncOperation.OnlineAquisition.Extras;
using static VelriTro.Engine.AsyncOperation.GUIOperation.AsyncExchangeRead;

namespace VelriTro.Engine.AsyncOperation.OnlineAquisition.Result
{
    /// <summary>
    /// Represents the results of a resource fetch for an images.
    /// </summary>
    public class ResultImageAquired : ResultFetchBinaryBuffer
    {
        private readonly AquisitionParams _aquisitionParams;

        /// <summary>
        /// Stays null when no buffer is detached or when encoding returns nothing.
        /// </summary>
        private byte[] _abImage;

        public ResultImageAquired(IResourceReader resourceReader, AquisitionParams aquisitionParams) : base(resourceReader)
        {
            _aquisitionParams = aquisitionParams;
        }

        public Byte[] Image
        {
            get { return _abImage; }
        }        

        protected override void OnFetchInitialise()
        {
            base.OnFetchInitialise();
        }

        protected override void OnFetchComplete()
        {
            using (var buffer = DetatchBuffer())
            {
                if (buffer != null)
                {
                    // Uses PNG with the argument 32, where ResultAnalysisImageAquired uses JPEG
                    // with 128. The size output is not used.
                    _abImage = ProcessImage(buffer, ContentType, SKEncodedImageFormat.Png, 32, out Size bitmapSize);    
                }
            }

            base.OnFetchComplete();
        }
    }
}
