// Replacement of the maker's WelmeLio framework (not served): written from the project's callers.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text.RegularExpressions;

namespace WelmeLio.Core.Text.Common
{
    /// <summary>Dates as found in feeds and page metadata: ISO 8601, RFC 822/1123 (with zone names), and the like.</summary>
    public static class DateTimeHelper
    {
        private static readonly Dictionary<string, string> s_zoneOffsets = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            { "UT", "+00:00" }, { "UTC", "+00:00" }, { "GMT", "+00:00" }, { "Z", "+00:00" },
            { "EST", "-05:00" }, { "EDT", "-04:00" }, { "CST", "-06:00" }, { "CDT", "-05:00" },
            { "MST", "-07:00" }, { "MDT", "-06:00" }, { "PST", "-08:00" }, { "PDT", "-07:00" },
            { "BST", "+01:00" }, { "CET", "+01:00" }, { "CEST", "+02:00" }, { "IST", "+05:30" },
            { "JST", "+09:00" }, { "AEST", "+10:00" }, { "AEDT", "+11:00" }
        };

        private static readonly Regex s_rfc822 = new Regex(
            @"^(?:[A-Za-z]{3,9},?\s*)?(?<day>\d{1,2})\s+(?<month>[A-Za-z]{3,9})\.?\s+(?<year>\d{2,4})\s+(?<time>\d{1,2}:\d{2}(?::\d{2})?)(?:\s*(?<zone>[+-]\d{2}:?\d{2}|[A-Za-z]{1,5}))?$",
            RegexOptions.Compiled | RegexOptions.CultureInvariant);

        /// <summary>The date and time the text names, or null when it names none.</summary>
        public static DateTimeOffset? TryParseDateTimeOffset(string strDate)
        {
            if (string.IsNullOrWhiteSpace(strDate))
            {
                return null;
            }

            string strText = strDate.Trim();

            Match match = s_rfc822.Match(strText);
            if (match.Success)
            {
                DateTimeOffset? rfc = ParseRfc822(match);
                if (rfc != null)
                {
                    return rfc;
                }
            }

            if (DateTimeOffset.TryParse(strText, CultureInfo.InvariantCulture, DateTimeStyles.AllowWhiteSpaces | DateTimeStyles.AssumeLocal, out DateTimeOffset dtoValue))
            {
                return dtoValue;
            }

            return null;
        }

        private static DateTimeOffset? ParseRfc822(Match match)
        {
            string strMonth = match.Groups["month"].Value;
            int iMonth = Array.FindIndex(CultureInfo.InvariantCulture.DateTimeFormat.AbbreviatedMonthNames,
                strName => strName.Length > 0 && strMonth.StartsWith(strName, StringComparison.OrdinalIgnoreCase)) + 1;
            if (iMonth <= 0)
            {
                return null;
            }

            int iYear = int.Parse(match.Groups["year"].Value, CultureInfo.InvariantCulture);
            if (iYear < 100)
            {
                iYear += iYear < 50 ? 2000 : 1900;
            }

            string strZone = match.Groups["zone"].Success ? match.Groups["zone"].Value : "GMT";
            if (!strZone.StartsWith("+") && !strZone.StartsWith("-"))
            {
                if (!s_zoneOffsets.TryGetValue(strZone, out strZone))
                {
                    strZone = "+00:00";
                }
            }
            else if (strZone.Length == 5)
            {
                strZone = strZone.Substring(0, 3) + ":" + strZone.Substring(3);
            }

            string strIso = string.Format(CultureInfo.InvariantCulture, "{0:0000}-{1:00}-{2:00}T{3}{4}",
                iYear, iMonth, int.Parse(match.Groups["day"].Value, CultureInfo.InvariantCulture), NormaliseTime(match.Groups["time"].Value), strZone);

            return DateTimeOffset.TryParse(strIso, CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTimeOffset dtoValue) ? dtoValue : (DateTimeOffset?)null;
        }

        private static string NormaliseTime(string strTime)
        {
            string[] astrParts = strTime.Split(':');
            return string.Format(CultureInfo.InvariantCulture, "{0:00}:{1:00}:{2:00}",
                int.Parse(astrParts[0], CultureInfo.InvariantCulture),
                int.Parse(astrParts[1], CultureInfo.InvariantCulture),
                astrParts.Length > 2 ? int.Parse(astrParts[2], CultureInfo.InvariantCulture) : 0);
        }
    }
}
