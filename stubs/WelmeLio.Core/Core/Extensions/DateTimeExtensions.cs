// Replacement of the maker's WelmeLio framework (not served): written from the project's callers.
using System;

namespace WelmeLio.Core.Extensions
{
    public static class DateTimeExtensions
    {
        /// <summary>Orders dates with no date first.</summary>
        public static int Compare(this DateTime? dtOne, DateTime? dtTwo)
        {
            return Nullable.Compare(dtOne, dtTwo);
        }
    }
}
