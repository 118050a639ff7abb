using System.IO;

namespace VelriTro.WPFGUI.Model
{
    /// <summary>A document offered by the tray menu: its file, and whether a window has it open.</summary>
    public class DocumentItem
    {
        public DocumentItem(string fileName, bool isOpen)
        {
            FileName = fileName;
            IsOpen = isOpen;
        }

        public string FileName { get; }

        /// <summary>
        /// Drops folder and extension, e.g. "C:\Docs\Work.db" gives "Work".
        /// </summary>
        public string Name => Path.GetFileNameWithoutExtension(FileName);

        public bool IsOpen { get; }
    }
}
