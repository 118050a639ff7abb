/*
 * Service contract exposing open document windows as a read-only list with a change count, a
 * file-name check, and refresh and close-all operations.
 */
using System.Collections.ObjectModel;
using WelmeLio.Core.Architecture.Interface;
using VelriTro.WPFGUI.Interfaces;


namespace VelriTro.WPFGUI.Contract
{
    public interface IVelriTroWindowManagerService : IService
    {
        ReadOnlyCollection<IDocumentSource> OpenWindows { get; }

        int OpenWindowChangeCount { get; }

        bool IsOpen(string fileName);

        void RefreshWindowLists();

        void CheckOpenWindows();

        void CloseAllWindows();
    }
}
