// Replacement of the maker's WelmeLio framework (not served): written from the project's callers.
using System;
using System.Collections.Generic;

namespace WelmeLio.Core.Text.Extensions
{
    public static class StringExtensions
    {
        /// <summary>First letter upper case, the rest lower case ("RSS" gives "Rss").</summary>
        public static string CaseCapitalise(this string strText)
        {
            if (string.IsNullOrEmpty(strText))
            {
                return strText;
            }

            return char.ToUpperInvariant(strText[0]) + strText.Substring(1).ToLowerInvariant();
        }

        /// <summary>True when the text is not empty and all of it is punctuation.</summary>
        public static bool IsPunctuation(this string strText)
        {
            if (string.IsNullOrEmpty(strText))
            {
                return false;
            }

            foreach (char charTest in strText)
            {
                if (!char.IsPunctuation(charTest))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>Splits at any of the separators, trims the trim characters off each part and drops the empty parts.</summary>
        public static IEnumerable<string> CleanSplit(this string strText, string[] astrSeparators, char[] acharTrim)
        {
            if (string.IsNullOrEmpty(strText))
            {
                yield break;
            }

            foreach (string strPart in strText.Split(astrSeparators, StringSplitOptions.None))
            {
                string strClean = acharTrim == null ? strPart.Trim() : strPart.Trim(acharTrim);
                if (strClean.Length > 0)
                {
                    yield return strClean;
                }
            }
        }
    }
}
