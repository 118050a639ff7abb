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
    public class ListStorageNamedCache<TKey, T> : ItemCache<TKey, T, string>, IListStorageNamed<TKey, T>
        where T : class, IListItem<TKey>, INamedItem
    {
        private readonly IListStorageNamed<TKey, T> _storage;

        public ListStorageNamedCache(IListStorageNamed<TKey, T> storage)
            : base(StringComparer.Ordinal)
        {
            _storage = storage ?? throw new ArgumentNullException(nameof(storage));
        }

        protected override TKey KeyOf(T item) => item.ID;

        protected override string NameOf(T item) => item.Name;

        public IDisposable EnterLargeUpdate() => _storage.EnterLargeUpdate();

        public IEnumerable<T> FetchAll() => RememberAll(_storage.FetchAll());

        public T GetItem(TKey id) => Cached(id, () => _storage.GetItem(id));

        public T FindItem(string strName) => CachedByName(strName, () => _storage.FindItem(strName));

        public T AddItem(T item) => Remember(_storage.AddItem(item));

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
    }
}
