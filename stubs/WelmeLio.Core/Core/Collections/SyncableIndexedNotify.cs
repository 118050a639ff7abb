// Replacement of the maker's WelmeLio framework (not served): written from the project's callers.
using System.Collections.Generic;

namespace WelmeLio.Core.Collections
{
    /// <summary>An ordered list whose items keep the places they are given; every change is notified.</summary>
    public class SyncableIndexedNotify<T> : SyncableBase<T>
    {
        public SyncableIndexedNotify()
        {
        }

        public SyncableIndexedNotify(IEnumerable<T> items)
        {
            foreach (T item in items)
            {
                Add(item);
            }

            ChangeCountReset();
        }

        /// <summary>Adds the item at the end; returns its index.</summary>
        public int Add(T item)
        {
            lock (SyncRoot)
            {
                int index = Count;
                InsertItem(index, item);
                return index;
            }
        }

        public void Insert(int index, T item)
        {
            InsertItem(index, item);
        }

        /// <summary>Moves the item at index by offset places (clamped to the list).</summary>
        public void MoveItem(int index, int offset)
        {
            lock (SyncRoot)
            {
                int indexTo = index + offset;
                if (indexTo < 0)
                {
                    indexTo = 0;
                }

                if (indexTo > Count - 1)
                {
                    indexTo = Count - 1;
                }

                MoveItemTo(index, indexTo);
            }
        }
    }
}
