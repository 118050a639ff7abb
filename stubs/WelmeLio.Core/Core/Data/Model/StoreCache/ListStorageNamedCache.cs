// Replacement of the maker's WelmeLio framework (not served): written from the project's callers.
using System;
using System.Collections.Generic;
using WelmeLio.Core.Collections.Interfaces;
using WelmeLio.Core.Data.Model.Interfaces.StorageList;

namespace WelmeLio.Core.Data.Model.StoreCache
{
    /// <summary>
    /// A stored named list read through a cache: items found by key or by name are kept, so repeated look-ups go to
    /// storage once. Changes go to storage and to the cache.
    /// </summary>
    public class ListStorageNamedCache<TKey, T> : IListStorageNamed<TKey, T>
        where T : class, IListItem<TKey>, INamedItem
    {
        private readonly IListStorageNamed<TKey, T> _storage;
        private readonly object _lock = new object();
        private readonly Dictionary<TKey, T> _byID = new Dictionary<TKey, T>();
        private readonly Dictionary<string, T> _byName = new Dictionary<string, T>(StringComparer.Ordinal);

        public ListStorageNamedCache(IListStorageNamed<TKey, T> storage)
        {
            _storage = storage ?? throw new ArgumentNullException(nameof(storage));
        }

        public IDisposable EnterLargeUpdate()
        {
            return _storage.EnterLargeUpdate();
        }

        public IEnumerable<T> FetchAll()
        {
            List<T> items = new List<T>(_storage.FetchAll());
            foreach (T item in items)
            {
                Remember(item);
            }

            return items;
        }

        public T GetItem(TKey id)
        {
            lock (_lock)
            {
                if (id != null && _byID.TryGetValue(id, out T cached))
                {
                    return cached;
                }
            }

            return Remember(_storage.GetItem(id));
        }

        public T FindItem(string strName)
        {
            lock (_lock)
            {
                if (strName != null && _byName.TryGetValue(strName, out T cached))
                {
                    return cached;
                }
            }

            return Remember(_storage.FindItem(strName));
        }

        public T AddItem(T item)
        {
            return Remember(_storage.AddItem(item));
        }

        public T UpdateItem(T item)
        {
            Forget(item);
            return Remember(_storage.UpdateItem(item));
        }

        public void DeleteItem(T item)
        {
            _storage.DeleteItem(item);
            Forget(item);
        }

        private T Remember(T item)
        {
            if (item == null)
            {
                return null;
            }

            lock (_lock)
            {
                if (_byID.TryGetValue(item.ID, out T previous) && previous.Name != null)
                {
                    _byName.Remove(previous.Name);
                }

                _byID[item.ID] = item;
                if (item.Name != null)
                {
                    _byName[item.Name] = item;
                }
            }

            return item;
        }

        private void Forget(T item)
        {
            if (item == null)
            {
                return;
            }

            lock (_lock)
            {
                _byID.Remove(item.ID);

                // The cached instance may have been renamed by the caller: drop every name that leads to this key.
                List<string> names = new List<string>();
                foreach (KeyValuePair<string, T> entry in _byName)
                {
                    if (EqualityComparer<TKey>.Default.Equals(entry.Value.ID, item.ID))
                    {
                        names.Add(entry.Key);
                    }
                }

                foreach (string name in names)
                {
                    _byName.Remove(name);
                }
            }
        }
    }
}
