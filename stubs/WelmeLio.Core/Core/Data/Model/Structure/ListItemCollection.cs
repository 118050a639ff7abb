// Replacement of the maker's WelmeLio framework (not served): written from the project's callers.
using System.Collections;
using System.Collections.Generic;
using WelmeLio.Core.Data.Model.Interfaces.Identity;
using WelmeLio.Core.Data.Model.Interfaces.StorageList;

namespace WelmeLio.Core.Data.Model.Structure
{
    /// <summary>Items kept in the order they were added, each key at most once, found by key.</summary>
    public class ListItemCollection<TKey, T> : IReadOnlyList<T>
        where T : class, IListItem<TKey>
    {
        private readonly List<T> _items = new List<T>();
        private readonly Dictionary<TKey, T> _byID = new Dictionary<TKey, T>();
        private readonly KeyEquality<TKey, T> _sameKey = new KeyEquality<TKey, T>(item => item.ID);

        public int Count => _items.Count;

        public T this[int index] => _items[index];

        /// <summary>The item with that key, or null.</summary>
        public T this[TKey id] => id != null && _byID.TryGetValue(id, out T item) ? item : null;

        public bool Contains(TKey id)
        {
            return id != null && _byID.ContainsKey(id);
        }

        /// <summary>Adds the item unless one with its key is there; returns the item kept.</summary>
        public T Add(T item)
        {
            if (_byID.TryGetValue(item.ID, out T existing))
            {
                return existing;
            }

            _byID.Add(item.ID, item);
            _items.Add(item);
            return item;
        }

        public bool Remove(T item)
        {
            if (item == null || !_byID.Remove(item.ID))
            {
                return false;
            }

            _items.RemoveAll(i => _sameKey.Equals(i, item));
            return true;
        }

        public void Clear()
        {
            _items.Clear();
            _byID.Clear();
        }

        public IEnumerator<T> GetEnumerator()
        {
            return _items.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
