using WelmeLio.ApplicationCore.WPF.Interfaces;
using WelmeLio.Core.WPFGUI.TextEditor.TextGrid;

namespace VelriTro.WPFGUI.Services
{
    /// <summary>The program's visual service: the colours its text grids are drawn in.</summary>
    public class VelriTroAppVisualService : IAppVisualService
    {
        public TextGridColorScheme Scheme { get; } = new TextGridColorScheme();
    }
}
