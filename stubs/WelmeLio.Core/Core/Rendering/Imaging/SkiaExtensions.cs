// Replacement of the maker's WelmeLio framework (not served): written from the project's callers.
using System;
using System.IO;
using SkiaSharp;
using SkiaSharp.Extended.Svg;

namespace WelmeLio.Core.Rendering.Imaging
{
    /// <summary>Scaling, trimming and encoding of Skia images.</summary>
    public static class SkiaExtensions
    {
        /// <summary>Quality used when encoding lossy formats.</summary>
        public const int EncodeQuality = 90;

        /// <summary>Largest per-channel difference still counted as the margin colour.</summary>
        private const int MarginTolerance = 16;

        /// <summary>Renders the SVG's picture into a bitmap whose longer side is <paramref name="intMaxSize"/> pixels.</summary>
        public static SKBitmap ToBitmapScaled(this SKSvg svg, int intMaxSize)
        {
            SKPicture picture = svg?.Picture;
            if (picture == null)
            {
                throw new InvalidDataException("The SVG document has no picture.");
            }

            SKRect bounds = picture.CullRect;
            float fWidth = bounds.Width > 0 ? bounds.Width : intMaxSize;
            float fHeight = bounds.Height > 0 ? bounds.Height : intMaxSize;
            float fScale = intMaxSize > 0 ? intMaxSize / Math.Max(fWidth, fHeight) : 1f;

            int iWidth = Math.Max(1, (int)Math.Round(fWidth * fScale));
            int iHeight = Math.Max(1, (int)Math.Round(fHeight * fScale));

            SKBitmap bitmap = new SKBitmap(new SKImageInfo(iWidth, iHeight, SKColorType.Bgra8888, SKAlphaType.Premul));
            using (SKCanvas canvas = new SKCanvas(bitmap))
            {
                canvas.Clear(SKColors.Transparent);
                canvas.Scale(fScale);
                canvas.Translate(-bounds.Left, -bounds.Top);
                canvas.DrawPicture(picture);
                canvas.Flush();
            }

            return bitmap;
        }

        /// <summary>True when the format keeps an alpha channel.</summary>
        public static bool IsTransparent(this SKEncodedImageFormat format)
        {
            switch (format)
            {
                case SKEncodedImageFormat.Png:
                case SKEncodedImageFormat.Gif:
                case SKEncodedImageFormat.Ico:
                case SKEncodedImageFormat.Webp:
                case SKEncodedImageFormat.Avif:
                case SKEncodedImageFormat.Heif:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>Encodes the whole bitmap into the stream (PNG when Skia cannot encode the format asked for).</summary>
        public static void SaveImage(this SKBitmap bitmap, Stream stream, SKEncodedImageFormat format)
        {
            if (bitmap == null)
            {
                throw new ArgumentNullException(nameof(bitmap));
            }

            using (SKImage image = SKImage.FromBitmap(bitmap))
            {
                Encode(image, stream, format);
            }
        }

        /// <summary>
        /// Finds the uniform border around the picture: returns the rectangle of the content inside it and,
        /// in <paramref name="marginColor"/>, the border's colour (the top-left pixel). The whole image when there is no border.
        /// </summary>
        public static SKRect GetWhiteSpaceMargins(this SKBitmap bitmap, out SKColor marginColor)
        {
            if (bitmap == null)
            {
                throw new ArgumentNullException(nameof(bitmap));
            }

            int iWidth = bitmap.Width;
            int iHeight = bitmap.Height;
            marginColor = SKColors.White;

            if (iWidth == 0 || iHeight == 0)
            {
                return SKRect.Empty;
            }

            SKBitmap pixels = bitmap.ColorType == SKColorType.Bgra8888 ? bitmap : bitmap.Copy(SKColorType.Bgra8888);
            if (pixels == null)
            {
                return new SKRect(0, 0, iWidth, iHeight);
            }

            try
            {
                ReadOnlySpan<byte> span = pixels.GetPixelSpan();
                int iRowBytes = pixels.RowBytes;
                int iCorner = 0;
                SKColor corner = new SKColor(span[iCorner + 2], span[iCorner + 1], span[iCorner], span[iCorner + 3]);
                marginColor = corner;

                int iTop = 0;
                while (iTop < iHeight && RowIsMargin(span, iRowBytes, iTop, 0, iWidth, corner))
                {
                    iTop++;
                }

                if (iTop == iHeight)
                {
                    // A single colour: nothing to trim.
                    return new SKRect(0, 0, iWidth, iHeight);
                }

                int iBottom = iHeight - 1;
                while (iBottom > iTop && RowIsMargin(span, iRowBytes, iBottom, 0, iWidth, corner))
                {
                    iBottom--;
                }

                int iLeft = 0;
                while (iLeft < iWidth && ColumnIsMargin(span, iRowBytes, iLeft, iTop, iBottom, corner))
                {
                    iLeft++;
                }

                int iRight = iWidth - 1;
                while (iRight > iLeft && ColumnIsMargin(span, iRowBytes, iRight, iTop, iBottom, corner))
                {
                    iRight--;
                }

                return new SKRect(iLeft, iTop, iRight + 1, iBottom + 1);
            }
            finally
            {
                if (!ReferenceEquals(pixels, bitmap))
                {
                    pixels.Dispose();
                }
            }
        }

        /// <summary>
        /// Crops the bitmap to <paramref name="cropRect"/>, shrinks it so its longer side is at most <paramref name="intMaxSize"/>
        /// (never enlarges it), and encodes it into the stream; formats without alpha are drawn over <paramref name="backColor"/>.
        /// </summary>
        public static void SaveImageScaledCropped(this SKBitmap bitmap, Stream stream, SKEncodedImageFormat format, int intMaxSize, SKRect cropRect, SKColor backColor)
        {
            if (bitmap == null)
            {
                throw new ArgumentNullException(nameof(bitmap));
            }

            SKRectI source = SKRectI.Round(cropRect);
            source.Intersect(new SKRectI(0, 0, bitmap.Width, bitmap.Height));
            if (source.Width <= 0 || source.Height <= 0)
            {
                source = new SKRectI(0, 0, bitmap.Width, bitmap.Height);
            }

            float fScale = 1f;
            int iLonger = Math.Max(source.Width, source.Height);
            if (intMaxSize > 0 && iLonger > intMaxSize)
            {
                fScale = (float)intMaxSize / iLonger;
            }

            int iWidth = Math.Max(1, (int)Math.Round(source.Width * fScale));
            int iHeight = Math.Max(1, (int)Math.Round(source.Height * fScale));

            using (SKSurface surface = SKSurface.Create(new SKImageInfo(iWidth, iHeight, SKColorType.Bgra8888, SKAlphaType.Premul)))
            {
                if (surface == null)
                {
                    throw new InvalidOperationException("Could not create a drawing surface.");
                }

                SKCanvas canvas = surface.Canvas;
                canvas.Clear(format.IsTransparent() ? SKColors.Transparent : backColor.WithAlpha(255));

                using (SKImage sourceImage = SKImage.FromBitmap(bitmap))
                using (SKPaint paint = new SKPaint { IsAntialias = true })
                {
                    canvas.DrawImage(sourceImage, new SKRect(source.Left, source.Top, source.Right, source.Bottom),
                        new SKRect(0, 0, iWidth, iHeight), new SKSamplingOptions(SKCubicResampler.Mitchell), paint);
                }

                canvas.Flush();

                using (SKImage image = surface.Snapshot())
                {
                    Encode(image, stream, format);
                }
            }
        }

        // ==================== Internals ==================== //

        private static void Encode(SKImage image, Stream stream, SKEncodedImageFormat format)
        {
            SKData data = image.Encode(format, EncodeQuality) ?? image.Encode(SKEncodedImageFormat.Png, EncodeQuality);
            if (data == null)
            {
                throw new InvalidOperationException("The image could not be encoded.");
            }

            using (data)
            {
                // Written directly: SKData.SaveTo would close the caller's stream.
                stream.Write(data.AsSpan());
            }
        }

        private static bool RowIsMargin(ReadOnlySpan<byte> span, int iRowBytes, int iRow, int iFrom, int iTo, SKColor margin)
        {
            int iOffset = iRow * iRowBytes;
            for (int iX = iFrom; iX < iTo; iX++)
            {
                if (!IsMargin(span, iOffset + (iX * 4), margin))
                {
                    return false;
                }
            }

            return true;
        }

        private static bool ColumnIsMargin(ReadOnlySpan<byte> span, int iRowBytes, int iColumn, int iFromRow, int iToRow, SKColor margin)
        {
            for (int iY = iFromRow; iY <= iToRow; iY++)
            {
                if (!IsMargin(span, (iY * iRowBytes) + (iColumn * 4), margin))
                {
                    return false;
                }
            }

            return true;
        }

        private static bool IsMargin(ReadOnlySpan<byte> span, int iOffset, SKColor margin)
        {
            byte bAlpha = span[iOffset + 3];
            if (margin.Alpha == 0)
            {
                return bAlpha <= MarginTolerance;
            }

            return Math.Abs(span[iOffset] - margin.Blue) <= MarginTolerance &&
                   Math.Abs(span[iOffset + 1] - margin.Green) <= MarginTolerance &&
                   Math.Abs(span[iOffset + 2] - margin.Red) <= MarginTolerance &&
                   Math.Abs(bAlpha - margin.Alpha) <= MarginTolerance;
        }
    }
}
