// Replacement of the maker's WelmeLio framework (not served): written from the project's callers.
// Replaces the package SkiaSharp.Extended.Svg, which is not served: the SVG work is handed on to Svg.Skia.
using System;
using System.IO;

namespace SkiaSharp.Extended.Svg
{
    /// <summary>An SVG document drawn into a Skia picture (Load, then Picture).</summary>
    public class SKSvg : IDisposable
    {
        private readonly global::Svg.Skia.SKSvg _svg = new global::Svg.Skia.SKSvg();

        /// <summary>The picture of the last document loaded, or null.</summary>
        public SKPicture Picture => _svg.Picture;

        /// <summary>The size the document asks for (its cull rectangle), or empty before a load.</summary>
        public SKSize CanvasSize
        {
            get
            {
                SKPicture picture = _svg.Picture;
                // Here the picture's cull size; SkiaSharp.Extended.Svg reads the document's width
                // and height.
                return picture == null ? SKSize.Empty : picture.CullRect.Size;
            }
        }

        /// <summary>Parses an SVG document and draws it into a picture.</summary>
        public SKPicture Load(Stream stream)
        {
            if (stream == null)
            {
                throw new ArgumentNullException(nameof(stream));
            }

            return _svg.Load(stream);
        }

        /// <summary>Parses an SVG file and draws it into a picture.</summary>
        public SKPicture Load(string strFilename)
        {
            using (FileStream stream = File.OpenRead(strFilename))
            {
                return Load(stream);
            }
        }

        public void Dispose()
        {
            _svg.Dispose();
        }
    }
}
