// Replacement of the maker's WelmeLio framework (not served): written from the project's callers.
using System.Windows.Media;
using WelmeLio.Core.WPFGUI.Visuals.ColorScheme.Model;

namespace WelmeLio.Core.WPFGUI.Visuals.ColorScheme.Helper
{
    /// <summary>Conversions between colour models and WPF colours.</summary>
    public static class TransformColor
    {
        public static Color HSLtoColor(HSL hsl, byte alpha)
        {
            hsl.ToRGB(out byte red, out byte green, out byte blue);
            return Color.FromArgb(alpha, red, green, blue);
        }
    }
}
