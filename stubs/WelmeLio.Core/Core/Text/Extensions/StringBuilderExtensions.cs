// Replacement of the maker's WelmeLio framework (not served): written from the project's callers.
using System;
using System.Text;

namespace WelmeLio.Core.Text.Extensions
{
    public static class StringBuilderExtensions
    {
        /// <summary>True when the last character matches.</summary>
        public static bool EndsWithAny(this StringBuilder sb, Func<char, bool> funcMatch)
        {
            return sb.Length > 0 && funcMatch(sb[sb.Length - 1]);
        }

        /// <summary>Appends the value on a line of its own: a line break goes first when the builder holds text already.</summary>
        public static StringBuilder AppendNewLine<T>(this StringBuilder sb, T value)
        {
            if (sb.Length > 0)
            {
                sb.AppendLine();
            }

            return sb.Append(value);
        }

        /// <summary>Removes the trailing characters that match.</summary>
        public static StringBuilder RTrim(this StringBuilder sb, Func<char, bool> funcMatch)
        {
            int iLength = sb.Length;
            while (iLength > 0 && funcMatch(sb[iLength - 1]))
            {
                iLength--;
            }

            sb.Length = iLength;
            return sb;
        }

        /// <summary>Removes the white space at both ends.</summary>
        public static StringBuilder Trim(this StringBuilder sb)
        {
            sb.RTrim(char.IsWhiteSpace);

            int iStart = 0;
            while (iStart < sb.Length && char.IsWhiteSpace(sb[iStart]))
            {
                iStart++;
            }

            return sb.Remove(0, iStart);
        }
    }
}
