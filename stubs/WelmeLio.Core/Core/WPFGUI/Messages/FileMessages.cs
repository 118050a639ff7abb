// Replacement of the maker's WelmeLio framework (not served): written from the project's callers.
namespace WelmeLio.Core.WPFGUI.Messages
{
    /// <summary>What a file dialog asks (the sender fills it in) and what the user chose (the handler sets it).</summary>
    public abstract class MsgShowFile
    {
        public string Title { get; set; }

        /// <summary>"Name|*.ext;*.ext2|..." pairs, as the dialogs take them.</summary>
        public string Filter { get; set; }

        /// <summary>The file offered, then the file chosen.</summary>
        public string FileName { get; set; }

        public string InitialDirectory { get; set; }

        public bool CheckFileExists { get; set; }

        public bool CheckPathExists { get; set; } = true;

        /// <summary>Set by the handler: true when the user chose and did not cancel.</summary>
        public bool Proceed { get; set; }
    }

    /// <summary>Asks the user for a file (or files) to open.</summary>
    public class MsgShowOpenFile : MsgShowFile
    {
        public MsgShowOpenFile()
        {
            CheckFileExists = true;
        }

        public bool Multiselect { get; set; }

        public bool ValidateNames { get; set; } = true;

        /// <summary>Set by the handler: every file chosen.</summary>
        public string[] FileNames { get; set; }
    }

    /// <summary>Asks the user for a file to save to.</summary>
    public class MsgShowSaveFile : MsgShowFile
    {
        public bool OverwritePrompt { get; set; } = true;
    }

    /// <summary>Asks the user for a folder.</summary>
    public class MsgShowOpenFolder
    {
        public string Description { get; set; }

        /// <summary>The folder offered, then the folder chosen.</summary>
        public string SelectedPath { get; set; }

        public bool ShowNewFolderButton { get; set; }

        /// <summary>Set by the handler: true when the user chose and did not cancel.</summary>
        public bool Proceed { get; set; }
    }

    /// <summary>Opens a web address in the user's browser.</summary>
    public class MsgOpenLink
    {
        public MsgOpenLink(string strLink)
        {
            Link = strLink;
        }

        public string Link { get; }
    }
}
