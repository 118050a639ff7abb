// Replacement of the maker's WelmeLio framework (not served): written from the project's callers.
using System;
using System.Collections.Generic;
using WelmeLio.Core.Collections.Interfaces;

namespace WelmeLio.Core.Data.Model.StoreCache
{
    /// <summary>The items a storage cache has read, by key and by a name key, each read from storage once.</summary>
    public abstract class ItemCache<TKey, T, TName>
        where T : class, INamedItem
    {
        private readonly object _lock = new object();
        private readonly Dictionary<TKey, T> _byID = new Dictionary<TKey, T>();
        private readonly Dictionary<TName, T> _byName;

        protected ItemCache(IEqualityComparer<TName> nameComparer)
        {
            _byName = new Dictionary<TName, T>(nameComparer);
        }

        protected abstract TKey KeyOf(T item);

        /// <summary>The name key of an item, or default when it has no name.</summary>
        protected abstract TName NameOf(T item);

        /// <summary>The cached item of the key, else the one storage reads (then kept).</summary>
        protected T Cached(TKey id, Func<T> fetch)
        {
            lock (_lock)
            {
                if (id != null && _byID.TryGetValue(id, out T cached))
                {
                    return cached;
                }
            }

            return Remember(fetch());
        }

        /// <summary>The cached item of the name key, else the one storage reads (then kept).</summary>
        protected T CachedByName(TName name, Func<T> fetch)
        {
            lock (_lock)
            {
                if (name != null && _byName.TryGetValue(name, out T cached))
                {
                    return cached;
                }
            }

            return Remember(fetch());
        }

        protected List<T> RememberAll(IEnumerable<T> items)
        {
            List<T> list = new List<T>(items);
            foreach (T item in list)
            {
                Remember(item);
            }

            return list;
        }

        protected T Remember(T item)
        {
            if (item == null)
            {
                return null;
            }

            lock (_lock)
            {
                if (_byID.TryGetValue(KeyOf(item), out T previous) && previous.Name != null)
                {
                    _byName.Remove(NameOf(previous));
                }

                _byID[KeyOf(item)] = item;
                if (item.Name != null)
                {
                    _byName[NameOf(item)] = item;
                }
            }

            return item;
        }

        protected void Forget(T item)
        {
            if (item == null)
            {
                return;
            }

            lock (_lock)
            {
                _byID.Remove(KeyOf(item));

                // The cached instance may have been renamed by the caller: drop every name that leads to this key.
                List<TName> names = new List<TName>();
                foreach (KeyValuePair<TName, T> entry in _byName)
                {
                    if (EqualityComparer<TKey>.Default.Equals(KeyOf(entry.Value), KeyOf(item)))
                    {
                        names.Add(entry.Key);
                    }
                }

                foreach (TName name in names)
                {
                    _byName.Remove(name);
                }
            }
        }
    }
}
