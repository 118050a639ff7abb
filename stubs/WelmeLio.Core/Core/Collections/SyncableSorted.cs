// Replacement of the maker's WelmeLio framework (not served): written from the project's callers.
using System.Collections.Generic;

namespace WelmeLio.Core.Collections
{
    /// <summary>A sorted set: items are kept in the comparer's order, each at most once.</summary>
    public class SyncableSorted<T> : SyncableBase<T>
    {
        private readonly IComparer<T> _comparer;

        public SyncableSorted()
            : this(null)
        {
        }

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

        public void Add(IEnumerable<T> items)
        {
            foreach (T item in items)
            {
                Add(item);
            }
        }

        /// <summary>Adds the item, or puts it in the place of an equal one; returns its index.</summary>
        public int AddReplace(T item)
        {
            lock (SyncRoot)
            {
                int index = IndexOf(item);
                if (index < 0)
                {
                    return Add(item);
                }

                RemoveAt(index);
                InsertItem(index, item);
                return index;
            }
        }

        /// <summary>True when both hold the same items (as this comparer sees them).</summary>
        public bool SetEquals(IEnumerable<T> other)
        {
            SortedSet<T> setOther = new SortedSet<T>(other, _comparer);
            lock (SyncRoot)
            {
                return setOther.Count == Count && Items.TrueForAll(setOther.Contains);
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
