/*
 * Settings for an image check, which only this assembly can create: the AsyncExchangeUpdate that
 * receives results, plus the SkiaSharp encoding format and the size to use for a thumbnail. All
 * three are fixed at construction and read-only.
 */
using SkiaSharp;
using VelriTro.Engine.AsyncOperation.GUIOperation;

namespace VelriTro.Engine.AsyncOperation.OnlineCheck.Extras
{
    public class ImageInfoParams
    {
        private readonly AsyncExchangeUpdate _exchangeUpdate;
        private readonly SKEncodedImageFormat _thumbFormat;
        private readonly int _thumbSize;

        internal ImageInfoParams(AsyncExchangeUpdate exchangeUpdate, SKEncodedImageFormat thumbFormat, int thumbSize)
        {
            _exchangeUpdate = exchangeUpdate;
            _thumbFormat = thumbFormat;
            _thumbSize = thumbSize;
        }

        public AsyncExchangeUpdate ExchangeUpdate => _exchangeUpdate;

        public SKEncodedImageFormat ThumbFormat => _thumbFormat;

        public int ThumbSize => _thumbSize;
    }
}
