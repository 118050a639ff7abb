// Replacement of the maker's WelmeLio framework (not served): written from the project's callers.
using System;
using WelmeLio.Core.Data.Model.Interfaces.StorageList;
using WelmeLio.Core.MVVM.ViewModel.BoundTypesSync;

namespace WelmeLio.Core.MVVM.ViewModelListSync.Events
{
    /// <summary>An item of a synced list was selected or unselected: Item is the item selected (the first still selected after an unselect), or null when none is.</summary>
    public class BoundSelectChangeSyncEventArgs<TKey, TModel> : EventArgs
        where TModel : IListItem<TKey>
    {
        public BoundSelectChangeSyncEventArgs(ItemSelectSync<TKey, TModel> item)
        {
            Item = item;
        }

        public ItemSelectSync<TKey, TModel> Item { get; }
    }

    /// <summary>An item of a synced list was checked or unchecked.</summary>
    public class BoundCheckChangeSyncEventArgs<TKey, TModel> : EventArgs
        where TModel : IListItem<TKey>
    {
        public BoundCheckChangeSyncEventArgs(ItemCheckSync<TKey, TModel> item)
        {
            Item = item;
        }

        public ItemCheckSync<TKey, TModel> Item { get; }
    }

    /// <summary>An item of a synced list began or ended its editing (Cancelled when the edit was thrown away).</summary>
    public class BoundSelectEditSyncEventArgs<TKey, TModel> : EventArgs
        where TModel : IListItem<TKey>
    {
        public BoundSelectEditSyncEventArgs(ItemEditSync<TKey, TModel> item, bool bCancelled)
        {
            Item = item;
            Cancelled = bCancelled;
        }

        public ItemEditSync<TKey, TModel> Item { get; }

        public bool Cancelled { get; }
    }
}
