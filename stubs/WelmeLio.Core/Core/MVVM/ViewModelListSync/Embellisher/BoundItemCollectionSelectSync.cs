// Replacement of the maker's WelmeLio framework (not served): written from the project's callers.
using System;
using System.Linq;
using WelmeLio.Core.Data.Model.Interfaces.StorageList;
using WelmeLio.Core.MVVM.ViewModel.BoundTypesSync;

namespace WelmeLio.Core.MVVM.ViewModelListSync.Embellisher
{
    public class BoundItemCollectionSelectSync<TKey, TModel, TItem> : BoundItemCollectionSync<TKey, TModel, TItem>
        where TModel : IListItem<TKey>
        where TItem : ItemSelectSync<TKey, TModel>
    {
        public BoundItemCollectionSelectSync(Func<TModel, TItem> create)
            : base(create)
        {
        }
    }

    /// <summary>A synced list whose items can be edited in place.</summary>
    public class BoundItemCollectionEditSync<TKey, TModel, TItem> : BoundItemCollectionSelectSync<TKey, TModel, TItem>
        where TModel : IListItem<TKey>
        where TItem : ItemEditSync<TKey, TModel>
    {
        public BoundItemCollectionEditSync(Func<TModel, TItem> create)
            : base(create)
        {
        }
    }

    /// <summary>A synced list of items with check boxes.</summary>
    public class BoundItemCollectionCheckSync<TKey, TModel, TItem> : BoundItemCollectionEditSync<TKey, TModel, TItem>
        where TModel : IListItem<TKey>
        where TItem : ItemCheckSync<TKey, TModel>
    {
        public BoundItemCollectionCheckSync(Func<TModel, TItem> create)
            : base(create)
        {
        }

        /// <summary>Checks (or unchecks) the items whose model passes func.</summary>
        public void SetCheckedItems(Func<TModel, bool> func, bool bCheck)
        {
            foreach (TItem item in this.ToList())
            {
                if (func(item.Model))
                {
                    item.IsChecked = bCheck;
                }
            }
        }
    }
}
