// Replacement of the maker's WelmeLio framework (not served): written from the project's callers.
using System;
using System.Collections.Generic;
using System.Drawing;
using WelmeLio.Core.WEB.Common.MIMETypes;

namespace WelmeLio.Core.WEB.Common.ImageIcons
{
    /// <summary>An icon a page names (&lt;link rel="icon"&gt;): its address as written (decoded), size and type.</summary>
    public class ImageIcon
    {
        public ImageIcon(string strLocation, Size size, MIMEType mimeType, bool bScalable)
        {
            Location = strLocation ?? string.Empty;
            Size = size;
            MIMEType = mimeType;
            Scalable = bScalable;
        }

        public string Location { get; }

        /// <summary>The size given by the page; Size.Empty when not given.</summary>
        public Size Size { get; }

        /// <summary>The type given by the page; null when not given.</summary>
        public MIMEType MIMEType { get; }

        /// <summary>True for sizes="any" or an SVG icon.</summary>
        public bool Scalable { get; }

        public override string ToString() => Location + " (" + (Scalable ? "any" : Size.Width + "x" + Size.Height) + ")";
    }

    /// <summary>Reads the icons of a link element: one per size listed in "sizes".</summary>
    public static class ImageIconParser
    {
        public static IEnumerable<ImageIcon> ParseElement(ParameterBag parameters, HTMLTextDecoder textDecoder)
        {
            List<ImageIcon> listIcons = new List<ImageIcon>();
            if (parameters == null) return listIcons;

            string strHref = parameters["href"];
            strHref = textDecoder == null ? strHref : textDecoder.Decode(strHref);
            if (string.IsNullOrWhiteSpace(strHref)) return listIcons;
            strHref = strHref.Trim();

            string strType = parameters["type"];
            MIMEType mimeType = string.IsNullOrWhiteSpace(strType) ? null : MIMEType.Parse(strType);
            bool bSVG = (mimeType != null && mimeType.SubType == "svg+xml") || MIMETypeFileMap.ExtensionOf(strHref).Equals("svg", StringComparison.OrdinalIgnoreCase);

            string strSizes = parameters["sizes"];
            if (!string.IsNullOrWhiteSpace(strSizes))
            {
                foreach (string strSize in strSizes.Split(new[] { ' ', ',', '\t' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    if (strSize.Equals("any", StringComparison.OrdinalIgnoreCase))
                    {
                        listIcons.Add(new ImageIcon(strHref, Size.Empty, mimeType, true));
                        continue;
                    }

                    string[] arrParts = strSize.ToLowerInvariant().Split('x');
                    if (arrParts.Length == 2 && int.TryParse(arrParts[0], out int iWidth) && int.TryParse(arrParts[1], out int iHeight))
                    {
                        listIcons.Add(new ImageIcon(strHref, new Size(iWidth, iHeight), mimeType, bSVG));
                    }
                }
            }

            if (listIcons.Count == 0) listIcons.Add(new ImageIcon(strHref, Size.Empty, mimeType, bSVG));
            return listIcons;
        }
    }

    /// <summary>
    /// Orders icons best first for a wanted size: an exact size, then the smallest larger one, then scalable ones,
    /// then the largest smaller one, then icons of unknown size; data: icons before linked ones of the same rank.
    /// </summary>
    public class ImageIconComparer : IComparer<ImageIcon>
    {
        private readonly Size _sizeTarget;

        public ImageIconComparer(Size sizeTarget)
        {
            _sizeTarget = sizeTarget;
        }

        public int Compare(ImageIcon iconX, ImageIcon iconY)
        {
            if (ReferenceEquals(iconX, iconY)) return 0;
            if (iconX == null) return 1;
            if (iconY == null) return -1;

            int iCompare = Rank(iconX).CompareTo(Rank(iconY));
            if (iCompare != 0) return iCompare;

            iCompare = Distance(iconX).CompareTo(Distance(iconY));
            if (iCompare != 0) return iCompare;

            return IsData(iconY).CompareTo(IsData(iconX));
        }

        private int Rank(ImageIcon icon)
        {
            if (icon.Scalable && icon.Size.IsEmpty) return 2;
            if (icon.Size.IsEmpty) return 4;
            if (icon.Size.Width == _sizeTarget.Width && icon.Size.Height == _sizeTarget.Height) return 0;
            if (icon.Size.Width >= _sizeTarget.Width && icon.Size.Height >= _sizeTarget.Height) return 1;
            return 3;
        }

        private int Distance(ImageIcon icon)
        {
            if (icon.Size.IsEmpty) return 0;
            return Math.Abs(icon.Size.Width - _sizeTarget.Width) + Math.Abs(icon.Size.Height - _sizeTarget.Height);
        }

        private static bool IsData(ImageIcon icon) => icon.Location.StartsWith("data:", StringComparison.OrdinalIgnoreCase);
    }
}
