/*
 * Shared name cleaning used by the folder, tag, location group and auto-filer helpers. Both
 * cleaners drop '/' and '\' outright, with no replacement space. They drop any character IsAllowed
 * rejects and collapse whitespace runs into one space. They differ only at the edges:
 * CleanNameNameEdit can keep a trailing space while text is typed, and CleanNameName trims leading
 * and trailing whitespace. IsAllowed is also used on its own by FolderHelper and TextSplitterTag.
 */
using System.Linq;
using System.Text;

using VelriTro.Storage.Contract.Constant;

using WelmeLio.Core.Text.Extensions;

namespace VelriTro.Storage.Contract.Common
{
    internal static class NameHelper
    {
        /// <summary>
        /// Null or empty gives an empty string. Example: "a \t b/c" gives "a bc", because the
        /// whitespace run becomes one space and the slash vanishes. Input "ab " stays "ab ", since
        /// a space is appended whenever the result does not already end in whitespace.
        /// </summary>
        internal static string CleanNameNameEdit(string nameClean)
        {
            if (string.IsNullOrEmpty(nameClean))
            {
                return string.Empty;
            }

            StringBuilder derClean = new();

            for (int i = 0; i < nameClean.Length; i++)
            {
                char cChar = nameClean[i];
                switch (cChar)
                {
                    case '/':
                        continue;
                    case '\\':
                        continue;
                }

                // Clean Names
                if (char.IsWhiteSpace(cChar))
                {
                    if (!StringBuilderExtensions.EndsWithAny(derClean, IsSpace))
                    {
                        // Replace multiple spaces with a single one
                        derClean.Append(' ');
                    }
                    continue;
                }

                if (IsAllowed(cChar))
                {
                    derClean.Append(cChar);
                    continue;
                }
            }
            return derClean.ToString();
        }

        /// <summary>
        /// Whitespace only sets a flag, and a space is written just before the next kept character
        /// and only when something precedes it. So "  a \t b  " gives "a b". The flag survives
        /// dropped characters, so "a #b" also gives "a b".
        /// </summary>
        internal static string CleanNameName(string nameClean)
        {
            if (string.IsNullOrEmpty(nameClean))
            {
                return string.Empty;
            }

            StringBuilder derClean = new();
            bool bSpaces = false;

            for (int i = 0; i < nameClean.Length; i++)
            {
                char cChar = nameClean[i];
                switch (cChar)
                {
                    case '/':
                        continue;
                    case '\\':
                        continue;
                }

                // Clean Names
                if (char.IsWhiteSpace(cChar))
                {
                    bSpaces = true;
                    continue;
                }

                if (IsAllowed(cChar))
                {
                    if (bSpaces)
                    {
                        if (derClean.Length > 0 && !StringBuilderExtensions.EndsWithAny(derClean, IsSpace))
                        {
                            // Replace multiple spaces with a single one
                            derClean.Append(' ');
                        }
                        bSpaces = false;
                    }

                    derClean.Append(cChar);
                    continue;
                }
            }
            return derClean.ToString();
        }

        internal static bool IsSpace(char cPath)
        {
            return char.IsWhiteSpace(cPath);
        }

        /// <summary>
        /// Rejects the characters in CharacterClass.PathCharacters, then accepts only letters,
        /// digits, punctuation and symbols. Whitespace, control characters and combining marks fall
        /// outside these categories and return false. '/' and '\' count as punctuation and return
        /// true, which is why every caller handles slashes before calling this.
        /// </summary>
        internal static bool IsAllowed(char cPath)
        {
            // Filter out  '|' (0x007C) and '#' (0x0023)
            if (CharacterClass.PathCharacters.Contains(cPath))
            {
                return false;
            }

            // Dissallor Any Control or whitespace
            return char.IsLetterOrDigit(cPath) || char.IsPunctuation(cPath) || char.IsSymbol(cPath);
        }
    }
}
