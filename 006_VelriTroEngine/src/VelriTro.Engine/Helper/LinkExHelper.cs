/*
 * Cleans link names and renders a LinkEx as plain text. The two CleanName overloads behave
 * differently: one only collapses whitespace and rejects results under two characters, the other
 * also drops characters that fail IsAllowed and cuts the result to a maximum length. AsText and
 * AppendText write the name, the page URL and two metadata values, separated by blank lines.
 */
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

using WelmeLio.Core.Data.Model.Shared;
using WelmeLio.Core.Text.Extensions;
using WelmeLio.Core.Text.Serialisation.Collections.ValueSet;

using VelriTro.Engine.Exchange.Model;

namespace VelriTro.Engine.Helper
{
    public static class LinkExHelper
    {
        private static readonly Regex _whiteSpaceRegex = new Regex(@"\s+", RegexOptions.Compiled);

        /// <summary>
        /// Whitespace runs become one space and the ends are trimmed. For example, "  a  " becomes
        /// "a", which is shorter than 2 characters, so an empty string is returned.
        /// </summary>
        public static string CleanName(string name)
        {
            if (string.IsNullOrWhiteSpace(name))
            {
                return string.Empty;
            }

            // Replace multiple whitespace with a single space
             name = _whiteSpaceRegex.Replace(name, " ").Trim();

            // Return empty if it's just whitespace or too short
            if (string.IsNullOrWhiteSpace(name) || name.Length < 2)
            {
                return string.Empty;
            }
             
            return name;
        }

        /// <summary>
        /// Whitespace only marks a pending space, which is written before the next kept character
        /// and only if text already exists, so leading and trailing whitespace disappear. For
        /// example, "Hi?  there" gives "Hi there". No minimum length applies here.
        /// </summary>
        public static string CleanName(string name, int maxLength)
        {
            if (string.IsNullOrWhiteSpace(name)) return string.Empty;

            StringBuilder sb = new StringBuilder();
            bool pendingSpace = false;

            for (int i = 0; i < name.Length; i++)
            {
                char c = name[i];

                // Collapse all whitespace into one logical space
                if (char.IsWhiteSpace(c))
                {
                    pendingSpace = true;
                    continue;
                }

                // Skip invalid characters
                if (!IsAllowed(c))
                    continue;

                // Only insert space if needed
                if (pendingSpace)
                {
                    if (sb.Length > 0 && !sb.EndsWithAny(IsSpace))
                        sb.Append(' ');

                    pendingSpace = false;
                }

                sb.Append(c);
            }

            // Trim to max length
            if (sb.Length > maxLength)
                sb.Length = maxLength;

            return sb.ToString();
        }

        internal static bool IsSpace(char cPath)
        {
            return char.IsWhiteSpace(cPath);
        }

        /// <summary>
        /// Rejects '?' and character 65533; otherwise only letters, digits, punctuation and symbols
        /// pass, so control characters are dropped.
        /// </summary>
        internal static bool IsAllowed(char cPath)
        {
            if (cPath== '?' || cPath== (char)65533)
            {
                return false;
            }

            return char.IsLetterOrDigit(cPath) || char.IsPunctuation(cPath) || char.IsSymbol(cPath);
        }

        public static string AsText(this LinkEx linkEx)
        {
            StringBuilder sbData = new StringBuilder();
            using (StringWriter sbTarget = new StringWriter(sbData))
            {
                AppendText(linkEx, sbTarget);
            }
                
            return sbData.ToString();
        }

        /// <summary>
        /// The name and a blank line come first if a name exists, then the URL, then the
        /// description and the note, each after a blank line when present.
        /// </summary>
        public static void AppendText(this LinkEx linkEx, TextWriter sbTarget)
        {
            if(!string.IsNullOrEmpty(linkEx.Name))
            {
                sbTarget.WriteLine(linkEx.Name);
                sbTarget.WriteLine();
            }
            sbTarget.Write(linkEx.PageURL);

            AppendMetaIf(linkEx, MetaID.PageDescription, sbTarget);
            AppendMetaIf(linkEx, MetaID.PageNote, sbTarget);
        }

        /// <summary>
        /// Writes two line breaks and then strData, and only when strData is non-empty.
        /// </summary>
        private static void AppendIf(LinkEx linkEx, string strData, TextWriter sbTarget)
        {
            if (!string.IsNullOrEmpty(strData))
            {
                sbTarget.WriteLine();
                sbTarget.WriteLine();

                sbTarget.Write(strData);
            }
        }

        private static void AppendMetaIf(LinkEx linkEx, MetaID metaID, TextWriter sbTarget)
        {
            // A missing value reads as empty, so nothing is written.
            string strMeta = linkEx.MetaData.GetValue(metaID, string.Empty);
            if (!string.IsNullOrEmpty(strMeta))
            {
                sbTarget.WriteLine();
                sbTarget.WriteLine();

                sbTarget.Write(strMeta);
            }
        }
    }
}
