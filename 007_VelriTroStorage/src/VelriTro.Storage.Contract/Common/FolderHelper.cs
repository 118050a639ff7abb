/*
 * Normalises folder names and slash-separated folder paths, and compares folder lists. Name
 * cleaning is delegated to NameHelper, and the path cleaners reuse its IsAllowed rule per
 * character. Both slash kinds become '/'. Whitespace runs collapse to one space. Disallowed
 * characters are dropped. The Edit variant works while text is still being typed and keeps a
 * trailing slash or space. The plain variant drops leading and trailing separators and whitespace.
 * ListEquals and FolderEquals compare lists position by position, using ID and a case-insensitive
 * name. Both path cleaners expect a non-null string, since they read Length without a null guard.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using VelriTro.Storage.Contract.Constant;
using WelmeLio.Core.Text.Extensions;
using VelriTro.Storage.Contract.Model.Other;
using WelmeLio.Core.Text.Splitter.Parsed;

#pragma warning disable CA1861 // Avoid constant arrays as arguments

namespace VelriTro.Storage.Contract.Common
{
    public static class FolderHelper
    {
        public static string CleanFolderNameEdit(string nameClean)
        {
            return NameHelper.CleanNameNameEdit(nameClean);
        }

        public static string CleanFolderName(string nameClean)
        {
            return NameHelper.CleanNameName(nameClean);
        }

        /// <summary>
        /// Builds the result as it scans. A separator first strips trailing separators and spaces,
        /// then adds one '/' unless the result is empty. Whitespace adds one space unless the
        /// result already ends in a separator or space. Example: "/a //b \ c" gives "a/b/c". The
        /// leading slash adds nothing, and "a //" collapses to "a/". A trailing "a/" or "a " is
        /// kept.
        /// </summary>
        public static string CleanFolderPathEdit(string strPath)
        {
            StringBuilder derClean = new();

            for (int i = 0; i < strPath.Length; i++)
            {
                char cPath = strPath[i];

                // Convert to seperators
                if (cPath == '/' || cPath == '\\')
                {
                    // The trim comes first so that "a /" or "a//" ends in a single '/', with no
                    // space or doubled slash before it.
                    StringBuilderExtensions.RTrim(derClean, IsSeperatorOrSpace);
                    if (derClean.Length > 0)
                    {
                        derClean.Append('/');
                    }

                    continue;
                }

                // Clean Names
                if (char.IsWhiteSpace(cPath))
                {
                    if (!StringBuilderExtensions.EndsWithAny(derClean, IsSeperatorOrSpace))
                    {
                        // Replace multiple spaces with a single one
                        derClean.Append(' ');
                    }
                    continue;
                }

                if (NameHelper.IsAllowed(cPath))
                {
                    derClean.Append(cPath);
                    continue;
                }
            }
            return derClean.ToString();
        }

        /// <summary>
        /// Remembers seen whitespace and separators in flags and writes at most one joining
        /// character only when the next allowed character arrives. Leading and trailing separators
        /// and spaces therefore vanish. Example: " /a  b//c/ " gives "a b/c".
        /// </summary>
        public static string CleanFolderPath(string strPath)
        {
            StringBuilder derClean = new();
            bool bSpace = false;
            bool bSeperator = false;

            for (int i = 0; i < strPath.Length; i++)
            {
                char cPath = strPath[i];

                // Convert to seperators
                if (cPath == '/' || cPath == '\\')
                {
                    bSeperator = true;
                    continue;
                }

                // Clean Names
                if (char.IsWhiteSpace(cPath))
                {
                    bSpace = true;
                    continue;
                }

                if (NameHelper.IsAllowed(cPath))
                {
                    // When both flags are set, the separator wins, so "a / b" gives "a/b". A flag
                    // still set at the end writes nothing. Both flags are reset together so the
                    // next gap starts clean.
                    if (bSpace | bSeperator)
                    {
                        if (derClean.Length > 0 && !StringBuilderExtensions.EndsWithAny(derClean, IsSeperatorOrSpace))
                        {
                            // Replace multiple spaces with a single one
                            derClean.Append(bSeperator ? '/' : ' ');
                        }
                        bSeperator = false;
                        bSpace = false;
                    }

                    derClean.Append(cPath);
                    continue;
                }
            }
            return derClean.ToString();
        }

        /// <summary>
        /// Order matters: the same folders in a different order compare unequal. Two null lists
        /// compare equal.
        /// </summary>
        public static bool ListEquals(List<FolderList> foldersX, List<FolderList> foldersY)
    {
        if (ReferenceEquals(foldersX, foldersY))
        {
            return true;
        }
        if (foldersX is null)
        {
            return foldersY is null;
        }
        if (foldersY is null)
        {
            return foldersX is null;
        }

        if (foldersX.Count != foldersY.Count)
        {
            return false;
        }

        for (int i = 0; i < foldersX.Count; i++)
        {
            if (!FolderEquals(foldersX[i], foldersY[i]))
            {
                return false;
            }
        }
        return true;
    }

        public static bool FolderEquals(FolderList folderX, FolderList folderY)
    {
        if (ReferenceEquals(folderX, folderY))
        {
            return true;
        }
        if (folderX is null)
        {
            return folderY is null;
        }
        if (folderY is null)
        {
            return folderX is null;
        }

        // Only ID and Name take part. Name ignores case by ordinal rules, so "Work" and "WORK"
        // match.
        return folderX.ID == folderY.ID
            && string.Equals(folderX.Name, folderY.Name, StringComparison.OrdinalIgnoreCase);
    }

        private static bool IsSeperator(char cPath)
        {
            if (cPath == '\\' || cPath == '/')
            {
                return true;
            }
            return false;
        }

        private static bool IsSeperatorOrSpace(char cPath)
        {
            if (cPath == '\\' || cPath == '/')
            {
                return true;
            }

            return char.IsWhiteSpace(cPath);
        }
    }
}
