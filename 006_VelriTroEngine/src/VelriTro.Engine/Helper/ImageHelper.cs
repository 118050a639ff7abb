/*
 * Turns source image bytes into a re-encoded image scaled by a maximum size and reports the output
 * dimensions. The byte-array overload rejects null or empty input and passes a read-only stream to
 * the stream overload. That overload sends SVG sources through a rasteriser and other images
 * through a crop-and-scale path that keeps transparency. Failures are logged rather than thrown.
 */
using System;
using System.Drawing;
using System.IO;

using WelmeLio.Core.Architecture.Logging;
using WelmeLio.Core.Architecture.Logging.Extentions;
using WelmeLio.Core.Rendering.Imaging;
using WelmeLio.Core.Rendering.Imaging.Common;
using WelmeLio.Core.WEB.Common.MIMETypes;

using SkiaSharp;
using SkiaSharp.Extended.Svg;

namespace VelriTro.Engine.Helper
{
    public static class ImageHelper
    {
        /// <summary>
        /// Returns null, with size left empty, when the input is null or empty.
        /// </summary>
        public static byte[] StreamToImage(byte[] imageBytesIn, MIMEType mimeType, SKEncodedImageFormat format, int intMaxSize, out Size size)
        {
            size = Size.Empty;

            if (imageBytesIn == null)
            {
                return null;
            }
            if (imageBytesIn.Length == 0)
            {
                return null;
            }

            using (MemoryStream stmIn = new MemoryStream(imageBytesIn, false))
            {
                return StreamToImage(stmIn, mimeType, format, intMaxSize, out size);
            }

        }

        /// <summary>
        /// Null or empty input gives null and an empty size. If an exception is thrown, the error
        /// is logged and imageBytesOut is returned, which is null unless encoding had already
        /// finished.
        /// </summary>
        public static byte[] StreamToImage(MemoryStream imageStreamIn, MIMEType sourceMimeType, SKEncodedImageFormat targetFormat, int intMaxSize, out Size size)
        {
            size = Size.Empty;

            if (imageStreamIn == null)
            {
                return null;
            }
            if (imageStreamIn.Length == 0)
            {
                return null;
            }

            byte[] imageBytesOut = null;
            try
            {


                // The SVG stream is rewound to its start before it is loaded.
                if (IsSVG(sourceMimeType))
                {
                    imageStreamIn.Seek(0, SeekOrigin.Begin);

                    // The SVG is rendered scaled by intMaxSize, and the output size is taken from
                    // that bitmap.
                    using (SKBitmap sKBitmap = SkiaHelper.LoadSVG(imageStreamIn).ToBitmapScaled(intMaxSize))
                    {
                        using (MemoryStream stmOut = new MemoryStream())
                        {
                            stmOut.Seek(0, SeekOrigin.Begin);
                            sKBitmap.SaveImage(stmOut, targetFormat);

                            imageBytesOut = stmOut.ToArray();
                        }

                        size = new Size(sKBitmap.Width, sKBitmap.Height);

                    }
                }
                else
                {

                    using (SKBitmap sKBitmap = SkiaHelper.LoadImage(imageStreamIn))
                    {

                        SKEncodedImageFormat sourceformat = GetFormat(sourceMimeType);

                        // Gets the rectangle and colour that SaveImageScaledCropped uses below
                        // when cropping and scaling.
                        SKRect sKRect = sKBitmap.GetWhiteSpaceMargins(out SKColor sKColor);

                        //Keep transparency by switching to a format that supports it.
                        if (sourceformat.IsTransparent() && !targetFormat.IsTransparent())
                        {
                            targetFormat = SKEncodedImageFormat.Png;
                        }

                        using (MemoryStream stmOut = new MemoryStream())
                        {
                            stmOut.Seek(0, SeekOrigin.Begin);
                            sKBitmap.SaveImageScaledCropped(stmOut, targetFormat, intMaxSize, sKRect, sKColor);

                            imageBytesOut = stmOut.ToArray();
                        }



                        // The size is decoded from the encoded output rather than from the source
                        // bitmap, because scaling and cropping change the dimensions.
                        SKImageInfo outInfo = SKBitmap.DecodeBounds(imageBytesOut);
                        size = new Size(outInfo.Width, outInfo.Height);
                    }
                }
            }
            catch (Exception e)
            {
                AppLog.Output.WriteError(e.Message, "Image processing", e);
            }

            return imageBytesOut;
        }
 

        /// <summary>
        /// Matches only the exact subtype "svg+xml".
        /// </summary>
        private static bool IsSVG(MIMEType mimeType)
        {
            if (mimeType.SubType == "svg+xml")
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Maps an image MIME subtype to a Skia format; for example, "image/jpg" and "image/jpeg"
        /// both give Jpeg. A null type, a non-image main type or an unknown subtype all fall back
        /// to Bmp.
        /// </summary>
        private static SKEncodedImageFormat GetFormat(MIMEType mimeType)
        {
            if(mimeType == null)
            {
                return SKEncodedImageFormat.Bmp;
            }

            if(mimeType.MainType != WelmeLio.Core.Text.Serialisation.Shared.FileDisposition.Image)
            {
                return SKEncodedImageFormat.Bmp;
            }

            switch (mimeType.SubType)
            {
                case "bmp":
                case "x-windows-bmp":
                    return SKEncodedImageFormat.Bmp;
                case "gif":
                    return SKEncodedImageFormat.Gif;
                case "jpg":
                case "jpeg":
                    return SKEncodedImageFormat.Jpeg;
                case "png":
                    return SKEncodedImageFormat.Png;
                case "x-icon":
                case "vnd.microsoft.icon":
                    return SKEncodedImageFormat.Ico;
                default:
                    return SKEncodedImageFormat.Bmp;
            }
        }
        

        /// <summary>
        /// Returns true only for Jpeg.
        /// </summary>
        private static bool ShouldTrim(SKEncodedImageFormat imageFormat)
        {
            if (imageFormat == SKEncodedImageFormat.Jpeg)
            {
                return true;
            }

            return false;
        }
    }
}
