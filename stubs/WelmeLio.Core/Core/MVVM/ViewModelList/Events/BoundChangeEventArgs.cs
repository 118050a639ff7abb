// Replacement of the maker's WelmeLio framework (not served): written from the project's callers.
using System;
using WelmeLio.Core.MVVM.ViewModel.BoundTypes;

namespace WelmeLio.Core.MVVM.ViewModelList.Events
{
    /// <summary>An item of a bound list was selected or unselected: Item is the item selected (the first still selected after an unselect), or null when none is.</summary>
    public class BoundSelectChangeEventArgs<TModel> : EventArgs
    {
        public BoundSelectChangeEventArgs(ItemSelect<TModel> item)
        {
            Item = item;
        }

        public ItemSelect<TModel> Item { get; }
    }

    /// <summary>An item of a bound list was checked or unchecked.</summary>
    public class BoundCheckChangeEventArgs<TModel> : EventArgs
    {
        public BoundCheckChangeEventArgs(ItemCheck<TModel> item)
        {
            Item = item;
        }

        public ItemCheck<TModel> Item { get; }
    }
}
