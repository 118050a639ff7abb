// Replacement of the maker's WelmeLio framework (not served): written from the project's callers.
using System;
using System.IO;
using SkiaSharp;
using SkiaSharp.Extended.Svg;

namespace WelmeLio.Core.Rendering.Imaging.Common
{
    /// <summary>Loads raster and SVG images with SkiaSharp.</summary>
    public static class SkiaHelper
    {
        /// <summary>Decodes a raster image (PNG, JPEG, GIF, BMP, ICO, WEBP...) from the stream's current position.</summary>
        /// <exception cref="InvalidDataException">The data is not an image Skia can decode.</exception>
        public static SKBitmap LoadImage(Stream stream)
        {
            if (stream == null)
            {
                throw new ArgumentNullException(nameof(stream));
            }

            // Decoded from a copy: Skia's stream wrapper would close the caller's stream.
            byte[] abImage;
            using (MemoryStream copy = new MemoryStream())
            {
                stream.CopyTo(copy);
                abImage = copy.ToArray();
            }

            SKBitmap bitmap = null;
            using (SKCodec codec = abImage.Length == 0 ? null : SKCodec.Create(new SKMemoryStream(abImage)))
            {
                if (codec != null)
                {
                    bitmap = SKBitmap.Decode(codec);
                }
            }
            if (bitmap == null)
            {
                throw new InvalidDataException("The data is not an image that can be decoded.");
            }

            return bitmap;
        }

        /// <summary>Parses an SVG document from the stream's current position.</summary>
        /// <exception cref="InvalidDataException">The data is not an SVG document.</exception>
        public static SKSvg LoadSVG(Stream stream)
        {
            SKSvg svg = new SKSvg();
            try
            {
                if (svg.Load(stream) == null)
                {
                    throw new InvalidDataException("The data is not an SVG document that can be drawn.");
                }
            }
            catch
            {
                svg.Dispose();
                throw;
            }

            return svg;
        }
    }
}
