// Replacement of the maker's WelmeLio framework (not served): written from the project's callers.
using System;

namespace WelmeLio.Core.WPFGUI.Visuals.ColorScheme.Model
{
    /// <summary>A colour as hue (degrees, 0-360), saturation and brightness (0-1).</summary>
    public class HSB
    {
        /// <summary>From red, green and blue (0-255).</summary>
        public HSB(byte red, byte green, byte blue)
        {
            double r = red / 255.0;
            double g = green / 255.0;
            double b = blue / 255.0;
            double max = Math.Max(r, Math.Max(g, b));
            double delta = max - Math.Min(r, Math.Min(g, b));

            Brightness = max;
            Saturation = max == 0 ? 0 : delta / max;
            if (delta == 0)
            {
                return;
            }

            double hue;
            if (max == r)
            {
                hue = (g - b) / delta + (g < b ? 6 : 0);
            }
            else if (max == g)
            {
                hue = (b - r) / delta + 2;
            }
            else
            {
                hue = (r - g) / delta + 4;
            }

            Hue = hue * 60.0;
        }

        public double Hue { get; }

        public double Saturation { get; }

        public double Brightness { get; }
    }
}
