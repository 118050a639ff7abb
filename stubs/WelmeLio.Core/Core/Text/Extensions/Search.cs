// Replacement of the maker's WelmeLio framework (not served): written from the project's callers.
using System;

namespace WelmeLio.Core.Text.Extensions
{
    /// <summary>Text searches.</summary>
    public static class Search
    {
        /// <summary>True when the whole text matches the pattern, where '*' stands for any run of characters and '?' for one.</summary>
        public static bool IsWildcardMatch(this string strText, string strPattern, bool bIgnoreCase)
        {
            if (strText == null || strPattern == null)
            {
                return false;
            }

            int iText = 0;
            int iPattern = 0;
            int iStarPattern = -1;
            int iStarText = 0;

            while (iText < strText.Length)
            {
                if (iPattern < strPattern.Length && strPattern[iPattern] == '*')
                {
                    iStarPattern = iPattern++;
                    iStarText = iText;
                }
                else if (iPattern < strPattern.Length && (strPattern[iPattern] == '?' || CharEquals(strPattern[iPattern], strText[iText], bIgnoreCase)))
                {
                    iPattern++;
                    iText++;
                }
                else if (iStarPattern >= 0)
                {
                    iPattern = iStarPattern + 1;
                    iText = ++iStarText;
                }
                else
                {
                    return false;
                }
            }

            while (iPattern < strPattern.Length && strPattern[iPattern] == '*')
            {
                iPattern++;
            }

            return iPattern == strPattern.Length;
        }

        private static bool CharEquals(char charA, char charB, bool bIgnoreCase)
        {
            return charA == charB || (bIgnoreCase && char.ToUpperInvariant(charA) == char.ToUpperInvariant(charB));
        }
    }
}
