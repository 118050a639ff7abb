// Replacement of the maker's WelmeLio framework (not served): written from the project's callers.
using System;
using System.Collections.Generic;
using System.Linq;

namespace WelmeLio.Core.Extensions
{
    /// <summary>Helpers over sequences.</summary>
    public static class EnumerableExtensions
    {
        public static bool IsNullOrEmpty<T>(this IEnumerable<T> items)
        {
            return items == null || !items.Any();
        }

        /// <summary>
        /// A dictionary of the items by key; when a key comes again, merge(later item, kept item) folds the later
        /// item into the one kept (the first seen).
        /// </summary>
        public static Dictionary<TKey, T> ToDictionaryMerge<TKey, T>(this IEnumerable<T> items, Func<T, TKey> keySelector, Action<T, T> merge)
        {
            if (keySelector == null)
            {
                throw new ArgumentNullException(nameof(keySelector));
            }

            Dictionary<TKey, T> result = new Dictionary<TKey, T>();
            if (items == null)
            {
                return result;
            }

            foreach (T item in items)
            {
                TKey key = keySelector(item);
                if (result.TryGetValue(key, out T kept))
                {
                    merge?.Invoke(item, kept);
                }
                else
                {
                    result.Add(key, item);
                }
            }

            return result;
        }
    }
}
