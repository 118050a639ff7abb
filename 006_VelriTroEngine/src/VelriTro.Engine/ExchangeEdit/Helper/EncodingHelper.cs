/*
 * Builds text encodings for readers and writers through TextFileEncoding.
 */
using System.Text;

using WelmeLio.Core.Text.Extensions;
using WelmeLio.Core.Text.TextFile;

using VelriTro.Engine.ExchangeEdit.Adapter;
using VelriTro.Engine.ExchangeEdit.Interface;

namespace VelriTro.Engine.ExchangeEdit.Helper
{
    public static class EncodingHelper
    {
        /// <summary>
        /// Ignores both the configuration and createDefault, and always asks TextFileEncoding for
        /// UTF-8 with true as the second argument.
        /// </summary>
        public static Encoding CreateEncoding(this IConfiguration profileDescriptor, bool createDefault)
        {
            return TextFileEncoding.CreateEncoding(TextFileEncoding.EncodingSupported.UTF8, true);
        }

        /// <summary>
        /// An Unknown or Unsupported detection result falls back to encodingFallback, created with
        /// false instead of true as the second argument. Any other result is used as detected.
        /// </summary>
        public static Encoding CreateEncodingWithFallback(TextFileEncoding.EncodingSupported encodingDetected, TextFileEncoding.EncodingSupported encodingFallback)
        {
            if (encodingDetected == TextFileEncoding.EncodingSupported.Unknown || encodingDetected == TextFileEncoding.EncodingSupported.Unsupported)
            {
                return TextFileEncoding.CreateEncoding(encodingFallback, false);
            }
            return TextFileEncoding.CreateEncoding(encodingDetected, true);
        }
    }
}
