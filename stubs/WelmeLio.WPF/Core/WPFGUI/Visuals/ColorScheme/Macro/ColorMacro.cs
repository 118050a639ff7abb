// Replacement of the maker's WelmeLio framework (not served): written from the project's callers.
using System.Windows.Media;

namespace WelmeLio.Core.WPFGUI.Visuals.ColorScheme.Macro
{
    public static class ColorMacro
    {
        /// <summary>The colour as 0xAARRGGBB.</summary>
        public static uint ToARGB(this Color color)
        {
            return ((uint)color.A << 24) | ((uint)color.R << 16) | ((uint)color.G << 8) | color.B;
        }
    }
}
