// Replacement of the maker's WelmeLio framework (not served): written from the project's callers.
using System.Windows.Media;

namespace WelmeLio.Core.WPFGUI.Visuals.HTMLStyle
{
    /// <summary>Colours of generated HTML pages (page, links and highlighted blocks); defaults are a light theme.</summary>
    public class HTMLStyleColors
    {
        public HTMLStyleColors()
        {
            PageBack = Colors.White;
            PageFore = Color.FromRgb(0x20, 0x20, 0x20);
            LinkFore = Color.FromRgb(0x00, 0x5A, 0x9E);
            BlockBack = Color.FromRgb(0xF0, 0xF0, 0xF0);
            BlockFore = Color.FromRgb(0x10, 0x10, 0x10);
            BlockBorder = Color.FromRgb(0xC8, 0xC8, 0xC8);
        }

        public Color PageBack { get; set; }

        public Color PageFore { get; set; }

        public Color LinkFore { get; set; }

        public Color BlockBack { get; set; }

        public Color BlockFore { get; set; }

        public Color BlockBorder { get; set; }

        /// <summary>Font families of the page (CSS font-family).</summary>
        public string FontFamily { get; set; } = "'Segoe UI', Tahoma, Arial, sans-serif";
    }
}
