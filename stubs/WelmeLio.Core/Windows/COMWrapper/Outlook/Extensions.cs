// Replacement of the maker's WelmeLio framework (not served): written from the project's callers.
// Works on the Outlook stand-in (see Instance.cs): with no Outlook to open, these are never reached.
namespace WelmeLio.Windows.COMWrapper.Outlook
{
    /// <summary>Folder choice on a running Outlook.</summary>
    public static class Extensions
    {
        /// <summary>Lets the user pick a folder in Outlook: its path, or null when cancelled.</summary>
        public static string SelectFolder(this Application appOutlook)
        {
            using (NameSpace nameSpaceMAPI = appOutlook.GetNamespace("MAPI"))
            {
                return nameSpaceMAPI.PickFolder()?.FolderPath;
            }
        }

        /// <summary>True when the path names an Outlook folder.</summary>
        public static bool FolderIsValidPath(this Application appOutlook, string strFolderPath)
        {
            return !string.IsNullOrWhiteSpace(strFolderPath) && appOutlook.FolderFromPath(strFolderPath) != null;
        }
    }
}
