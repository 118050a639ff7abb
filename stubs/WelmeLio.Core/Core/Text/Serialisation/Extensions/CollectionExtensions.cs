// Replacement of the maker's WelmeLio framework (not served): written from the project's callers.
using System;
using System.Collections.Generic;

namespace WelmeLio.Core.Text.Serialisation.Extensions
{
    public static class CollectionExtensions
    {
        /// <summary>A comparer that orders by a comparison.</summary>
        public class ComparisonComparer<T> : IComparer<T>
        {
            private readonly Comparison<T> _comparison;

            public ComparisonComparer(Comparison<T> comparison)
            {
                _comparison = comparison ?? throw new ArgumentNullException(nameof(comparison));
            }

            public int Compare(T x, T y)
            {
                return _comparison(x, y);
            }
        }
    }
}
