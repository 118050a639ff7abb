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
    public class TreeStorageCache<TKey, T> : ItemCache<TKey, T, (TKey, string)>, ITreeStorage<TKey, T>
        where T : class, ITreeItem<TKey>, INamedItem
    {
        private readonly ITreeStorage<TKey, T> _storage;

        public TreeStorageCache(ITreeStorage<TKey, T> storage)
            : base(EqualityComparer<(TKey, string)>.Default)
        {
            _storage = storage ?? throw new ArgumentNullException(nameof(storage));
        }

        protected override TKey KeyOf(T item) => item.ID;

        protected override (TKey, string) NameOf(T item) => (item.ParentID, item.Name);

        public IDisposable EnterLargeUpdate() => _storage.EnterLargeUpdate();

        public IEnumerable<T> FetchAll() => RememberAll(_storage.FetchAll());

        public T GetItem(TKey itemID) => Cached(itemID, () => _storage.GetItem(itemID));

        public T GetParent(TKey itemID)
        {
            T item = GetItem(itemID);
            return item != null ? GetItem(item.ParentID) : Remember(_storage.GetParent(itemID));
        }

        public T GetChild(TKey parentID, string strChildName)
        {
            return strChildName == null
                ? Remember(_storage.GetChild(parentID, strChildName))
                : CachedByName((parentID, strChildName), () => _storage.GetChild(parentID, strChildName));
        }

        public IEnumerable<T> FetchChildren(TKey parentID) => RememberAll(_storage.FetchChildren(parentID));

        public IEnumerable<T> FetchPath(TKey itemID) => RememberAll(_storage.FetchPath(itemID));

        public T AddItem(TKey parentID, T item) => Remember(_storage.AddItem(parentID, item));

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
