// Replacement of the maker's WelmeLio framework (not served): written from the project's callers.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using WelmeLio.Core.Collections.Interfaces;
using WelmeLio.Core.Data.Model.Formulators;
using WelmeLio.Core.Data.Model.Interfaces.StorageList;

namespace WelmeLio.Core.Data.Model.Structure
{
    /// <summary>
    /// Named items kept in name order (ignoring case), found by key or by name; an item is created from a name when
    /// asked for one that is missing. When an item reports a property change, the subclass says whether the change
    /// was taken in place (OnEntryEdited true) or the item has to be placed again.
    /// </summary>
    public abstract class NamedItemCollection<TKey, T> : IReadOnlyList<T>
        where T : class, IListItem<TKey>, INamedItem
    {
        private readonly List<T> _items = new List<T>();
        private readonly Dictionary<TKey, T> _byID = new Dictionary<TKey, T>();

        public int Count => _items.Count;

        public T this[int index] => _items[index];

        /// <summary>The item with that key, or null.</summary>
        public T this[TKey id] => id != null && _byID.TryGetValue(id, out T item) ? item : null;

        /// <summary>The item with that name (ignoring case), or null.</summary>
        public T this[string strName] => Find(strName);

        /// <summary>The item with that name (ignoring case), or null.</summary>
        public T Find(string strName)
        {
            int index = FindIndex(strName);
            return index >= 0 ? _items[index] : null;
        }

        /// <summary>The item with that name, created (and added) when there is none.</summary>
        public T GetOrCreate(string strName)
        {
            T item = Find(strName);
            if (item == null)
            {
                item = CreateItem(strName);
                Add(item);
            }

            return item;
        }

        /// <summary>Adds the item in its name order unless one with its key is there; returns the item kept.</summary>
        public T Add(T item)
        {
            if (_byID.TryGetValue(item.ID, out T existing))
            {
                return existing;
            }

            _byID.Add(item.ID, item);
            Place(item);
            if (item is INotifyPropertyChanged notify)
            {
                notify.PropertyChanged += Item_PropertyChanged;
            }

            return item;
        }

        public void AddRange(IEnumerable<T> items)
        {
            foreach (T item in items)
            {
                Add(item);
            }
        }

        public bool Remove(T item)
        {
            if (item == null || !_byID.TryGetValue(item.ID, out T kept))
            {
                return false;
            }

            _byID.Remove(item.ID);
            _items.Remove(kept);
            if (kept is INotifyPropertyChanged notify)
            {
                notify.PropertyChanged -= Item_PropertyChanged;
            }

            return true;
        }

        public void Clear()
        {
            foreach (T item in _items)
            {
                if (item is INotifyPropertyChanged notify)
                {
                    notify.PropertyChanged -= Item_PropertyChanged;
                }
            }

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

        /// <summary>Makes a new item of that name.</summary>
        protected abstract T CreateItem(string strName);

        /// <summary>
        /// Told that a property of an item changed (null: several); true when the change is taken where the item is,
        /// false to place the item again.
        /// </summary>
        protected virtual bool OnEntryEdited(T item, string strChangedProperty)
        {
            return false;
        }

        private void Item_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (sender is T item && _byID.TryGetValue(item.ID, out T kept) && ReferenceEquals(kept, item)
                && !OnEntryEdited(item, e.PropertyName))
            {
                _items.Remove(item);
                Place(item);
            }
        }

        private void Place(T item)
        {
            int index = 0;
            while (index < _items.Count && NameOrder<T>.Instance.Compare(_items[index], item) <= 0)
            {
                index++;
            }

            _items.Insert(index, item);
        }

        private int FindIndex(string strName)
        {
            for (int i = 0; i < _items.Count; i++)
            {
                if (string.Equals(_items[i].Name, strName, StringComparison.OrdinalIgnoreCase))
                {
                    return i;
                }
            }

            return -1;
        }
    }
}
