/*
 * Holds one link image as raw bytes, set by UpdateImage, or as a BitmapImage decoded from them on
 * first read of Image, after which the bytes are dropped. CacheState records Cached or Failed at
 * each of these steps and can also be set by callers.
 */
using System.Windows.Media.Imaging;
using VelriTro.Engine.AsyncOperation.GUIOperation;
using VelriTro.Storage.Contract.Constant;
using VelriTro.Storage.Contract.Model.Storage;

namespace VelriTro.WPFGUI.WindowView.Main.PanelMain.LinkListView
{
    internal class CacheEntry
    {
        private byte[] _imageData = null;
        private BitmapImage _bitmapImage = null;
        private ImageCacheState _cacheState;

        public BitmapImage Image
        {
            get
            {
                // Decoding runs once: the bytes are cleared afterwards, so later reads return the
                // stored bitmap or null without decoding again.
                if (_imageData != null)
                {
                    _bitmapImage = AsyncExchangeRead.OpenImage(_imageData);
                    _imageData = null;
                    // A null result from OpenImage marks the entry Failed, and HaveImage then
                    // reports false.
                    _cacheState = _bitmapImage == null ? ImageCacheState.Failed : ImageCacheState.Cached;
                }
                return _bitmapImage;
            }
        }

        public ImageCacheState CacheState
        {
            get
            {
                return _cacheState;
            }
            set
            {
                _cacheState = value;
            }
        }

        public void UpdateImage(OnlineImage onlineImage)
        {
            _imageData = onlineImage.Image;
            // Drops any bitmap decoded earlier so the next Image read decodes the new bytes.
            _bitmapImage = null;
            _cacheState = _imageData == null ? ImageCacheState.Failed : ImageCacheState.Cached;
        }

        public bool HaveImage()
        {
            // True if the image exists in either form, decoded or not; after a failed decode both
            // are null, so false.
            return _imageData != null || _bitmapImage != null;
        }
    }
}
