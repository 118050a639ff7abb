/*
 * Records one image fetch: the requested and responding URLs are fixed at construction, and the
 * load time, check time, raw image bytes and size are set later. ImageLoadTime stays null until a
 * value is assigned.
 */
using System;
using System.Drawing;
using VelriTro.Storage.Contract.Constant;

namespace VelriTro.Engine.AsyncOperation.OnlineCheck.Extras
{
    public class ImageInfo
    {
        private readonly String _imageURL;
        private readonly String _responseURL;

        public ImageInfo(String iconUrl, String responseUrl)
        {
            _imageURL = iconUrl;
            _responseURL = responseUrl;
        }

        public String ImageUrl => _imageURL;

        public String ResponseUrl => _responseURL;

        public Int32? ImageLoadTime { get; set; }

        public DateTime DateLastCheck { get; set; }
        
        public byte[] Image { get; set; }

        public Size Size { get; set; }
    }
}
