using System;

namespace VelriTro.WPFGUI.WindowView.Main.Interface
{
    /// <summary>A panel that pops up over the main window (quick add); disposed when it closes.</summary>
    public interface IPopupPanel : IDisposable
    {
    }
}
