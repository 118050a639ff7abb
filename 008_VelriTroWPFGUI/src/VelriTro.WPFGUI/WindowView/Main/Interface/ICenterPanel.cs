using VelriTro.WPFGUI.Interfaces;

namespace VelriTro.WPFGUI.WindowView.Main.Interface
{
    /// <summary>A panel shown in the centre of the main window (the link list or the start page).</summary>
    public interface ICenterPanel : IRefreshable
    {
    }
}
