// Replacement of the maker's WelmeLio framework (not served): written from the project's callers.
using System.Windows;
using System.Windows.Media;

namespace WelmeLio.Core.WPFGUI.TextEditor.TextGrid
{
    /// <summary>The brushes of a text grid: cells, headers and grid lines; defaults are a light theme.</summary>
    public class TextGridColorScheme
    {
        public Brush Background { get; set; } = Brushes.White;

        public Brush Foreground { get; set; } = Brushes.Black;

        public Brush HeaderBackground { get; set; } = SystemColors.ControlBrush;

        public Brush HeaderForeground { get; set; } = SystemColors.ControlTextBrush;

        public Brush GridLines { get; set; } = Brushes.LightGray;
    }
}
