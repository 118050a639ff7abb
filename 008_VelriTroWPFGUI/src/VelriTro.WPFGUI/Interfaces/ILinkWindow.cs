/*
 * View-model contract for a window that owns a VelriTroDocument, listed by the window manager's
 * OpenWindows.
 */
using VelriTro.WPFGUI.Contract;
using VelriTro.Engine.Document;
using WelmeLio.Core.MVVM.Interface;

namespace VelriTro.WPFGUI.Interfaces
{
    public interface IDocumentSource : IViewModel
    {
        VelriTroDocument VelriTroDocument { get; }
    }
}
