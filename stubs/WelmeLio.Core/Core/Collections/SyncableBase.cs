// Replacement of the maker's WelmeLio framework (not served): written from the project's callers.
using System.Collections;
using System.Collections.Generic;
using WelmeLio.Core.Collections.Events;
using WelmeLio.Core.Collections.Interfaces;

namespace WelmeLio.Core.Collections
{
    /// <summary>
    /// A list guarded by a lock that tells subclasses of every change (OnCollectionChanged) and counts the changes
    /// since the last ChangeCountReset; CollectionChanged tells other code.
    /// </summary>
    public abstract class SyncableBase<T> : IObservableCollectionIndexed<T>
    {
        private readonly List<T> _items = new List<T>();
        private int _intChangeCount;

        public event TypedEventHandler<IObservableCollectionIndexed<T>, CollectionChangeEventIndexedEventArgs<T>> CollectionChanged;

        public object SyncRoot { get; } = new object();

        public int Count
        {
            get { lock (SyncRoot) { return _items.Count; } }
        }

        public T this[int index]
        {
            get { lock (SyncRoot) { return _items[index]; } }
        }

        /// <summary>How many changes were made since the last reset.</summary>
        public int ChangeCount
        {
            get { lock (SyncRoot) { return _intChangeCount; } }
        }

        public virtual int IndexOf(T item)
        {
            lock (SyncRoot)
            {
                return _items.IndexOf(item);
            }
        }

        public bool Contains(T item)
        {
            return IndexOf(item) >= 0;
        }

        public bool Remove(T item)
        {
            lock (SyncRoot)
            {
                int index = IndexOf(item);
                if (index < 0)
                {
                    return false;
                }

                RemoveAt(index);
                return true;
            }
        }

        public void RemoveAt(int index)
        {
            lock (SyncRoot)
            {
                OnCollectionChanged(CollectionChangeAction.Remove, index);
                _items.RemoveAt(index);
                _intChangeCount++;
                OnCollectionChanged(CollectionChangeAction.Removed, index);
            }
        }

        public void Clear()
        {
            lock (SyncRoot)
            {
                if (_items.Count == 0)
                {
                    return;
                }

                _items.Clear();
                _intChangeCount++;
                OnCollectionChanged(CollectionChangeAction.Clear, -1);
            }
        }

        public T[] ToArray()
        {
            lock (SyncRoot)
            {
                return _items.ToArray();
            }
        }

        public IEnumerator<T> GetEnumerator()
        {
            // A snapshot: the collection may change while the caller walks it.
            return ((IEnumerable<T>)ToArray()).GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        /// <summary>Called on every change; see CollectionChangeAction for when each kind is raised.</summary>
        protected virtual void OnCollectionChanged(CollectionChangeAction changeAction, int intIndex)
        {
            bool bHasItem = changeAction == CollectionChangeAction.Add || changeAction == CollectionChangeAction.Remove;
            CollectionChanged?.Invoke(this, new CollectionChangeEventIndexedEventArgs<T>(changeAction, intIndex, intIndex, bHasItem ? _items[intIndex] : default));
        }

        /// <summary>Called after an item moved from intIndex to intOtherIndex.</summary>
        protected virtual void OnCollectionChanged(CollectionChangeAction changeAction, int intIndex, int intOtherIndex)
        {
            CollectionChanged?.Invoke(this, new CollectionChangeEventIndexedEventArgs<T>(changeAction, intIndex, intOtherIndex, _items[intOtherIndex]));
        }

        /// <summary>Returns the number of changes since the last reset and starts counting again.</summary>
        protected int ChangeCountReset()
        {
            lock (SyncRoot)
            {
                int intCount = _intChangeCount;
                _intChangeCount = 0;
                return intCount;
            }
        }

        /// <summary>Puts an item at an index and raises Add.</summary>
        protected void InsertItem(int index, T item)
        {
            lock (SyncRoot)
            {
                _items.Insert(index, item);
                _intChangeCount++;
                OnCollectionChanged(CollectionChangeAction.Add, index);
            }
        }

        /// <summary>Moves an item from one index to another and raises Moved.</summary>
        protected void MoveItemTo(int indexFrom, int indexTo)
        {
            lock (SyncRoot)
            {
                if (indexFrom == indexTo)
                {
                    return;
                }

                T item = _items[indexFrom];
                _items.RemoveAt(indexFrom);
                _items.Insert(indexTo, item);
                _intChangeCount++;
                OnCollectionChanged(CollectionChangeAction.Moved, indexFrom, indexTo);
            }
        }

        /// <summary>The items, for subclasses that search them under the lock.</summary>
        protected List<T> Items => _items;
    }
}
