// Replacement of the maker's WelmeLio framework (not served): written from the project's callers.
using System;
using System.Collections.Generic;
using System.Text;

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

        /// <summary>A name made readable: '_' becomes a space and words run together are parted ("DateAdded" gives "Date Added", "HTMLPage" "HTML Page").</summary>
        public static string AddSpace(this string strText)
        {
            if (string.IsNullOrEmpty(strText))
            {
                return strText;
            }

            StringBuilder sbText = new StringBuilder(strText.Length + 8);
            for (int i = 0; i < strText.Length; i++)
            {
                char chValue = strText[i] == '_' ? ' ' : strText[i];
                if (i > 0 && char.IsUpper(chValue) && sbText[sbText.Length - 1] != ' ')
                {
                    char chPrevious = strText[i - 1];
                    if (char.IsLower(chPrevious) || char.IsDigit(chPrevious) || (char.IsUpper(chPrevious) && i + 1 < strText.Length && char.IsLower(strText[i + 1])))
                    {
                        sbText.Append(' ');
                    }
                }

                sbText.Append(chValue);
            }

            return sbText.ToString();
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
