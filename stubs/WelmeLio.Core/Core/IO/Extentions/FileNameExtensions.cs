// Replacement of the maker's WelmeLio framework (not served): written from the project's callers.
using System.IO;
using System.Text;

namespace WelmeLio.Core.IO.Extentions
{
    public static class FileNameExtensions
    {
        private static readonly char[] s_invalidChars = BuildInvalidChars();

        /// <summary>
        /// The text made usable as a file name: characters not allowed in file names (on any system: \ / : * ? " &lt; &gt; |
        /// and control characters) are replaced, and trailing dots and spaces are removed.
        /// </summary>
        public static string CleanFileName(this string strFileName, string strReplacement)
        {
            if (string.IsNullOrEmpty(strFileName))
            {
                return strFileName;
            }

            StringBuilder sbClean = new StringBuilder(strFileName.Length);
            foreach (char charTest in strFileName)
            {
                if (System.Array.IndexOf(s_invalidChars, charTest) >= 0 || char.IsControl(charTest))
                {
                    sbClean.Append(strReplacement);
                }
                else
                {
                    sbClean.Append(charTest);
                }
            }

            return sbClean.ToString().TrimEnd('.', ' ');
        }

        /// <summary>The path of the file name in the folder; when taken, "name (2).ext", "name (3).ext" ... the first free one.</summary>
        public static string GetNextAvailableFileName(this string strDirectory, string strFileName)
        {
            string strPath = Path.Combine(strDirectory, strFileName);
            for (int i = 2; File.Exists(strPath) || Directory.Exists(strPath); i++)
            {
                strPath = Path.Combine(strDirectory, $"{Path.GetFileNameWithoutExtension(strFileName)} ({i}){Path.GetExtension(strFileName)}");
            }

            return strPath;
        }

        private static char[] BuildInvalidChars()
        {
            StringBuilder sbChars = new StringBuilder("\\/:*?\"<>|");
            foreach (char charInvalid in Path.GetInvalidFileNameChars())
            {
                if (sbChars.ToString().IndexOf(charInvalid) < 0)
                {
                    sbChars.Append(charInvalid);
                }
            }

            return sbChars.ToString().ToCharArray();
        }
    }
}
