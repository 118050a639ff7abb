// Replacement of the maker's WelmeLio framework (not served): written from the project's callers.
using WelmeLio.Core.WPFGUI.Visuals.ColorScheme.Model;

namespace WelmeLio.Core.WPFGUI.Visuals.Applicator.Model
{
    /// <summary>A colour theme: its accent's name and colour.</summary>
    public class ThemeItem
    {
        /// <summary>The accent colour as 0xRRGGBB.</summary>
        public ThemeItem(string accentName, int accentRGB)
        {
            AccentName = accentName;
            AccentHSB = new HSB((byte)(accentRGB >> 16), (byte)(accentRGB >> 8), (byte)accentRGB);
        }

        public string AccentName { get; }

        public HSB AccentHSB { get; }

        public override string ToString()
        {
            return AccentName;
        }
    }
}
