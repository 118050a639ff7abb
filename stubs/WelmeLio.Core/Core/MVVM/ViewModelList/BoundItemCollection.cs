// Replacement of the maker's WelmeLio framework (not served): written from the project's callers.
using System;
using System.Collections.Generic;
using WelmeLio.Core.Collections.Events;
using WelmeLio.Core.MVVM.ViewModel.BoundTypes;
using WelmeLio.Core.MVVM.ViewModelList.Events;

namespace WelmeLio.Core.MVVM.ViewModelList
{
    /// <summary>A bound list whose models are matched by an equality comparer (the default one unless given).</summary>
    public class BoundItemCollection<TModel, TItem> : BoundItemCollectionBase<TModel, TItem>
        where TItem : ItemSelect<TModel>
    {
        protected BoundItemCollection(Func<TModel, TItem> create, IEqualityComparer<TModel> comparer)
            : base(create, (comparer ?? EqualityComparer<TModel>.Default).Equals)
        {
        }

        public event TypedEventHandler<BoundItemCollection<TModel, TItem>, BoundSelectChangeEventArgs<TModel>> SelectionChanged;

        public event TypedEventHandler<BoundItemCollection<TModel, TItem>, BoundCheckChangeEventArgs<TModel>> CheckChanged;

        protected override void OnSelectionChanged(TItem item)
        {
            SelectionChanged?.Invoke(this, new BoundSelectChangeEventArgs<TModel>(item));
        }

        protected override void OnCheckChanged(TItem item)
        {
            CheckChanged?.Invoke(this, new BoundCheckChangeEventArgs<TModel>(item as ItemCheck<TModel>));
        }
    }
}
