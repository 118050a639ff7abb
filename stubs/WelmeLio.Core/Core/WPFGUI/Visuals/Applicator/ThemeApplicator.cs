// Replacement of the maker's WelmeLio framework (not served): written from the project's callers.
using System.Collections.Generic;
using System.Linq;
using WelmeLio.Core.WPFGUI.Visuals.Applicator.Model;

namespace WelmeLio.Core.WPFGUI.Visuals.Applicator
{
    /// <summary>The application's colour themes, one per accent colour.</summary>
    public static class ThemeApplicator
    {
        private static readonly (string Name, int RGB)[] s_accents =
        {
            ("Red", 0xE51400), ("Crimson", 0xA20025), ("Orange", 0xFA6800), ("Amber", 0xF0A30A),
            ("Yellow", 0xE3C800), ("Olive", 0x6D8764), ("Lime", 0xA4C400), ("Green", 0x60A917),
            ("Emerald", 0x008A00), ("Teal", 0x00ABA9), ("Cyan", 0x1BA1E2), ("Cobalt", 0x0050EF),
            ("Indigo", 0x6A00FF), ("Purple", 0xAA00FF), ("Violet", 0x8E44AD), ("Pink", 0xF472D0),
            ("Magenta", 0xD80073), ("Brown", 0x825A2C), ("Steel", 0x647687), ("Mauve", 0x76608A),
        };

        public static IEnumerable<ThemeItem> ListThemes()
        {
            return s_accents.Select(accent => new ThemeItem(accent.Name, accent.RGB));
        }
    }
}
