// Replacement of the maker's WelmeLio framework (not served): written from the project's callers.
using System.Globalization;
using System.Windows.Media;

namespace WelmeLio.Core.WPFGUI.Visuals
{
    /// <summary>Colours written as CSS/HTML text.</summary>
    public static class ColorText
    {
        /// <summary>"#RRGGBB", or "rgba(r,g,b,a)" when the colour is not opaque.</summary>
        public static string ToCss(Color color)
        {
            if (color.A == 0xFF)
            {
                return string.Format(CultureInfo.InvariantCulture, "#{0:X2}{1:X2}{2:X2}", color.R, color.G, color.B);
            }

            return string.Format(CultureInfo.InvariantCulture, "rgba({0},{1},{2},{3:0.###})", color.R, color.G, color.B, color.A / 255.0);
        }
    }
}
