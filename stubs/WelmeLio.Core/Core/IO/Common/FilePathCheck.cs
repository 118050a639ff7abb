// Replacement of the maker's WelmeLio framework (not served): written from the project's callers.
using System;
using System.IO;

namespace WelmeLio.Core.IO.Common
{
    /// <summary>Checks on file paths chosen by the user.</summary>
    public static class FilePathCheck
    {
        /// <summary>The path with the extension (".linker") added unless it already ends with it (any case); null and "" stay as they are.</summary>
        public static string EnsureExtension(this string strPath, string strExtension)
        {
            if (string.IsNullOrEmpty(strPath) || strPath.EndsWith(strExtension, StringComparison.OrdinalIgnoreCase))
            {
                return strPath;
            }

            return strPath + strExtension;
        }

        /// <summary>True where a new file can be made: a valid file path in an existing folder, with nothing there yet.</summary>
        public static bool IsValidNewLocation(string strPath)
        {
            return IsValidSaveLocation(strPath) && !File.Exists(strPath);
        }

        /// <summary>True when the folder exists and a file can be written in it (tried with a file that is deleted on closing).</summary>
        public static bool IsDirectoryWritable(string strDirectory)
        {
            try
            {
                using (File.Create(Path.Combine(strDirectory, Path.GetRandomFileName()), 1, FileOptions.DeleteOnClose))
                {
                    return true;
                }
            }
            catch (Exception exError) when (exError is ArgumentException || exError is NotSupportedException || exError is IOException || exError is UnauthorizedAccessException)
            {
                return false;
            }
        }

        /// <summary>The path when it is an existing folder, else its folder when that exists, else the fallback.</summary>
        public static string ValidDirectory(this string strPath, string strFallback)
        {
            if (string.IsNullOrWhiteSpace(strPath))
            {
                return strFallback;
            }

            if (Directory.Exists(strPath))
            {
                return strPath;
            }

            string strDirectory = Path.GetDirectoryName(strPath);
            return !string.IsNullOrEmpty(strDirectory) && Directory.Exists(strDirectory) ? strDirectory : strFallback;
        }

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
