// Replacement of the maker's WelmeLio framework (not served): written from the project's callers.
using System;
using System.Collections.Generic;
using System.Linq;
using WelmeLio.Core.MVVM.ViewModel.BoundTypes;

namespace WelmeLio.Core.MVVM.ViewModelList.Embellisher
{
    /// <summary>A bound list whose selection is set and read by model or by index.</summary>
    public class BoundItemCollectionSelect<TModel, TItem> : BoundItemCollection<TModel, TItem>
        where TItem : ItemSelect<TModel>
    {
        public BoundItemCollectionSelect(Func<TModel, TItem> create, IEqualityComparer<TModel> comparer = null)
            : base(create, comparer)
        {
        }

        /// <summary>Selects the model's item alone.</summary>
        public void SetSelectedItem(TModel tModel)
        {
            TItem itemSelect = this[tModel];
            foreach (TItem item in this.ToList())
            {
                item.IsSelected = item == itemSelect;
            }
        }

        /// <summary>Selects each item whose model passes func and unselects the others.</summary>
        public void SetSelectedItems(Func<TModel, bool> func)
        {
            foreach (TItem item in this.ToList())
            {
                item.IsSelected = func(item.Model);
            }
        }

        public IEnumerable<int> GetSelectedIndexes(bool bReverse = false)
        {
            IEnumerable<int> indexes = Enumerable.Range(0, Count).Where(index => this[index].IsSelected);
            return bReverse ? indexes.Reverse() : indexes;
        }

        public bool SelectionCanMoveUp()
        {
            return GetSelectedIndexes().DefaultIfEmpty(0).First() > 0;
        }

        public bool SelectionCanMoveDown()
        {
            return GetSelectedIndexes(true).DefaultIfEmpty(Count - 1).First() < Count - 1;
        }
    }

    /// <summary>A bound list of items with check boxes.</summary>
    public class BoundItemCollectionCheck<TModel, TItem> : BoundItemCollectionSelect<TModel, TItem>
        where TItem : ItemCheck<TModel>
    {
        public BoundItemCollectionCheck(Func<TModel, TItem> create)
            : base(create)
        {
        }
    }
}
