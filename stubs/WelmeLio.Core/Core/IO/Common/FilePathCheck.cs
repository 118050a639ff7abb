// Replacement of the maker's WelmeLio framework (not served): written from the project's callers.
using System;
using System.IO;

namespace WelmeLio.Core.IO.Common
{
    /// <summary>Checks on file paths chosen by the user.</summary>
    public static class FilePathCheck
    {
        /// <summary>
        /// True when a file may be saved at the path: a full path with a valid file name, in a folder that exists,
        /// and not a folder nor a read-only file.
        /// </summary>
        public static bool IsValidSaveLocation(string strPath)
        {
            if (string.IsNullOrWhiteSpace(strPath) || strPath.IndexOfAny(Path.GetInvalidPathChars()) >= 0)
            {
                return false;
            }

            try
            {
                string strFullPath = Path.GetFullPath(strPath);
                string strFileName = Path.GetFileName(strFullPath);
                if (string.IsNullOrEmpty(strFileName) || strFileName.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0)
                {
                    return false;
                }

                string strDirectory = Path.GetDirectoryName(strFullPath);
                if (string.IsNullOrEmpty(strDirectory) || !Directory.Exists(strDirectory) || Directory.Exists(strFullPath))
                {
                    return false;
                }

                return !File.Exists(strFullPath) || (File.GetAttributes(strFullPath) & FileAttributes.ReadOnly) == 0;
            }
            catch (Exception exError) when (exError is ArgumentException || exError is NotSupportedException || exError is IOException || exError is UnauthorizedAccessException || exError is System.Security.SecurityException)
            {
                return false;
            }
        }
    }
}
