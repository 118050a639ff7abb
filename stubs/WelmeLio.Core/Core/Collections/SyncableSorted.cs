// Replacement of the maker's WelmeLio framework (not served): written from the project's callers.
using System.Collections.Generic;

namespace WelmeLio.Core.Collections
{
    /// <summary>A sorted set: items are kept in the comparer's order, each at most once.</summary>
    public class SyncableSorted<T> : SyncableBase<T>
    {
        private readonly IComparer<T> _comparer;

        public SyncableSorted(IComparer<T> comparer)
        {
            _comparer = comparer ?? Comparer<T>.Default;
        }

        /// <summary>A set holding the items of another collection, in this comparer's order.</summary>
        public SyncableSorted(IEnumerable<T> collectionCopy, IComparer<T> comparer)
            : this(comparer)
        {
            if (collectionCopy != null)
            {
                foreach (T item in collectionCopy)
                {
                    Add(item);
                }

                ChangeCountReset();
            }
        }

        public IComparer<T> Comparer => _comparer;

        /// <summary>Adds the item in its place; returns its index, or -1 when an equal item is already there.</summary>
        public int Add(T item)
        {
            lock (SyncRoot)
            {
                int index = Items.BinarySearch(item, _comparer);
                if (index >= 0)
                {
                    return -1;
                }

                index = ~index;
                InsertItem(index, item);
                return index;
            }
        }

        public void AddRange(IEnumerable<T> items)
        {
            foreach (T item in items)
            {
                Add(item);
            }
        }

        public override int IndexOf(T item)
        {
            lock (SyncRoot)
            {
                int index = Items.BinarySearch(item, _comparer);
                return index >= 0 ? index : -1;
            }
        }
    }
}
