// Replacement of the maker's WelmeLio framework (not served): written from the project's callers.
using System.Collections.Generic;

namespace WelmeLio.Core.TextTable.Storage.TextStoreEditable.Extensions
{
    public static class CollectionExtensions
    {
        /// <summary>Whether the index names an item of the rows or columns.</summary>
        public static bool IsIndexInRange<T>(this IReadOnlyCollection<T> items, int iIndex) => iIndex >= 0 && iIndex < items.Count;
    }
}
