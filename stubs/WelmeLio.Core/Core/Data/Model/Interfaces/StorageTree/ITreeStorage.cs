// Replacement of the maker's WelmeLio framework (not served): written from the project's callers.
using System;
using System.Collections.Generic;

namespace WelmeLio.Core.Data.Model.Interfaces.StorageTree
{
    public interface ITreeItem<TKey>
    {
        TKey ID { get; }

        TKey ParentID { get; }
    }

    /// <summary>A stored tree of items: each has a parent.</summary>
    public interface ITreeStorage<TKey, T>
    {
        IDisposable EnterLargeUpdate();

        IEnumerable<T> FetchAll();

        T GetItem(TKey itemID);

        T GetParent(TKey itemID);

        T GetChild(TKey parentID, string strChildName);

        IEnumerable<T> FetchChildren(TKey parentID);

        IEnumerable<T> FetchPath(TKey itemID);

        T AddItem(TKey parentID, T item);

        T UpdateItem(T item);

        void DeleteItem(T item);
    }
}
