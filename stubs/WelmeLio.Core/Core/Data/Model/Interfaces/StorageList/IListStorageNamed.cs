// Replacement of the maker's WelmeLio framework (not served): written from the project's callers.
using System;
using System.Collections.Generic;

namespace WelmeLio.Core.Data.Model.Interfaces.StorageList
{
    public interface IListItem<TKey>
    {
        TKey ID { get; }
    }

    /// <summary>A stored list of items found by key or by name.</summary>
    public interface IListStorageNamed<TKey, T>
    {
        IDisposable EnterLargeUpdate();

        IEnumerable<T> FetchAll();

        T GetItem(TKey id);

        T FindItem(string strName);

        T AddItem(T item);

        T UpdateItem(T item);

        void DeleteItem(T item);
    }
}
