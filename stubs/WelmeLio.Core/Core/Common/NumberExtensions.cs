// Replacement of the maker's WelmeLio framework (not served): written from the project's callers.
using System;

namespace WelmeLio.Core.Common
{
    public static class NumberExtensions
    {
        /// <summary>The value held within min and max.</summary>
        public static double Trim(this double value, double min, double max)
        {
            return Math.Min(Math.Max(value, min), max);
        }
    }
}
