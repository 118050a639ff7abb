// Replacement of the maker's WelmeLio framework (not served): written from the project's callers.
using System.IO;

namespace WelmeLio.ApplicationCore.WPF.Helper
{
    /// <summary>Window titles in the Windows form "document - application", a changed document marked with '*'.</summary>
    public static class TitleHelper
    {
        public static string MakeApplicationTitle(string application, string document, bool changed)
        {
            return MakeTitle(document, application, changed);
        }

        /// <summary>The title of a window editing a file: the file's name, then the window's purpose.</summary>
        public static string MakeFileTitle(string title, string filePath, bool changed)
        {
            return MakeTitle(Path.GetFileName(filePath), title, changed);
        }

        private static string MakeTitle(string name, string owner, bool changed)
        {
            string strTitle = string.IsNullOrEmpty(name) ? owner : name + " - " + owner;
            return changed ? "*" + strTitle : strTitle;
        }
    }
}
