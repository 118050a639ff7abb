// Replacement of the maker's WelmeLio framework (not served): written from the project's callers.
using System;

namespace WelmeLio.Core.Extensions.Comparison
{
    /// <summary>How names are put in order: ignoring case first, exact case to break ties (null first).</summary>
    public static class NameComparison
    {
        public static int CompareNames(this string strX, string strY)
        {
            int result = string.Compare(strX, strY, StringComparison.OrdinalIgnoreCase);
            return result != 0 ? result : string.CompareOrdinal(strX, strY);
        }
    }
}
