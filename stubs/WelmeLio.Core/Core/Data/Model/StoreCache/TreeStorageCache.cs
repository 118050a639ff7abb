// Replacement of the maker's WelmeLio framework (not served): written from the project's callers.
using System;
using System.Collections.Generic;
using WelmeLio.Core.Collections.Interfaces;
using WelmeLio.Core.Data.Model.Interfaces.StorageTree;

namespace WelmeLio.Core.Data.Model.StoreCache
{
    /// <summary>
    /// A stored tree read through a cache: items found by key or by (parent, name) are kept, so that repeated
    /// look-ups (a bulk import walking the same folders) go to storage once. Changes go to storage and to the cache.
    /// </summary>
    public class TreeStorageCache<TKey, T> : ITreeStorage<TKey, T>
        where T : class, ITreeItem<TKey>, INamedItem
    {
        private readonly ITreeStorage<TKey, T> _storage;
        private readonly object _lock = new object();
        private readonly Dictionary<TKey, T> _byID = new Dictionary<TKey, T>();
        private readonly Dictionary<(TKey, string), T> _byName = new Dictionary<(TKey, string), T>();

        public TreeStorageCache(ITreeStorage<TKey, T> storage)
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

        public T GetItem(TKey itemID)
        {
            lock (_lock)
            {
                if (itemID != null && _byID.TryGetValue(itemID, out T cached))
                {
                    return cached;
                }
            }

            return Remember(_storage.GetItem(itemID));
        }

        public T GetParent(TKey itemID)
        {
            T item = GetItem(itemID);
            return item != null ? GetItem(item.ParentID) : Remember(_storage.GetParent(itemID));
        }

        public T GetChild(TKey parentID, string strChildName)
        {
            lock (_lock)
            {
                if (strChildName != null && _byName.TryGetValue((parentID, strChildName), out T cached))
                {
                    return cached;
                }
            }

            return Remember(_storage.GetChild(parentID, strChildName));
        }

        public IEnumerable<T> FetchChildren(TKey parentID)
        {
            List<T> items = new List<T>(_storage.FetchChildren(parentID));
            foreach (T item in items)
            {
                Remember(item);
            }

            return items;
        }

        public IEnumerable<T> FetchPath(TKey itemID)
        {
            List<T> items = new List<T>(_storage.FetchPath(itemID));
            foreach (T item in items)
            {
                Remember(item);
            }

            return items;
        }

        public T AddItem(TKey parentID, T item)
        {
            return Remember(_storage.AddItem(parentID, item));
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
                    _byName.Remove((previous.ParentID, previous.Name));
                }

                _byID[item.ID] = item;
                if (item.Name != null)
                {
                    _byName[(item.ParentID, item.Name)] = item;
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
                List<(TKey, string)> names = new List<(TKey, string)>();
                foreach (KeyValuePair<(TKey, string), T> entry in _byName)
                {
                    if (EqualityComparer<TKey>.Default.Equals(entry.Value.ID, item.ID))
                    {
                        names.Add(entry.Key);
                    }
                }

                foreach ((TKey, string) name in names)
                {
                    _byName.Remove(name);
                }
            }
        }
    }
}
