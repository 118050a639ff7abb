// Replacement of the maker's WelmeLio framework (not served): written from the project's callers.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using WelmeLio.Core.MVVM.ViewModel;
using WelmeLio.Core.MVVM.ViewModel.BoundTypes;
using WelmeLio.Core.MVVM.ViewModel.Events;

namespace WelmeLio.Core.MVVM.ViewModelList
{
    /// <summary>The model operations of a bound list, for code that keeps it in step with a source.</summary>
    public interface IBoundItemCollection<TModel>
    {
        void Insert(int index, TModel tModel);

        bool Remove(TModel tModel);

        void Move(int oldIndex, int newIndex);

        bool Clear();
    }

    /// <summary>
    /// A bindable list of items made from models by a factory. Models are added, found and removed as models (matched
    /// by the given test) and kept in SortComparer's order when one is set; the items' states are counted and set here
    /// and their changes reach the On...Changed methods.
    /// </summary>
    public abstract class BoundItemCollectionBase<TModel, TItem> : BoundCollection<TItem>, IBoundItemCollection<TModel>, IItemOwner<TModel>
        where TItem : ItemSelect<TModel>
    {
        private readonly Func<TModel, TItem> _create;
        private readonly Func<TModel, TModel, bool> _match;
        private IComparer<TModel> _sortComparer;

        protected BoundItemCollectionBase(Func<TModel, TItem> create, Func<TModel, TModel, bool> match)
        {
            _create = create;
            _match = match;
        }

        public event EventHandler<ItemPropertyChangedEventArgs<TModel, TItem>> ItemPropertyChanged;

        /// <summary>The order of the items (by model); setting it sorts the list.</summary>
        public IComparer<TModel> SortComparer
        {
            get => _sortComparer;
            set
            {
                _sortComparer = value;
                if (value != null && Count > 1)
                {
                    List<TItem> listSorted = Items.OrderBy(item => item.Model, value).ToList();
                    Items.Clear();
                    listSorted.ForEach(Items.Add);
                    OnPropertyChanged(new PropertyChangedEventArgs("Item[]"));
                    OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
                }
            }
        }

        /// <summary>The item of the model, or null.</summary>
        public TItem this[TModel tModel]
        {
            get
            {
                int index = IndexOfModel(tModel);
                return index < 0 ? null : this[index];
            }
        }

        public int SelectedCount => this.Count(item => item.IsSelected);

        public int CheckedCount => this.Count(IsChecked);

        /// <summary>Adds an item for the model (in its sorted place when sorted); returns its index.</summary>
        public int Add(TModel tModel)
        {
            return InsertModel(Count, tModel);
        }

        /// <summary>Inserts an item for the model at index, or in its sorted place when sorted.</summary>
        public void Insert(int index, TModel tModel)
        {
            InsertModel(index, tModel);
        }

        /// <summary>Adds the model, or gives a matching one's place a new item for it; returns its index.</summary>
        public int AddReplace(TModel tModel)
        {
            int index = IndexOfModel(tModel);
            if (index < 0)
            {
                return Add(tModel);
            }

            this[index] = _create(tModel);
            return index;
        }

        public bool Remove(TModel tModel)
        {
            int index = IndexOfModel(tModel);
            if (index < 0)
            {
                return false;
            }

            RemoveAt(index);
            return true;
        }

        /// <summary>Adds an item for each model; null adds nothing.</summary>
        public void Load(IEnumerable<TModel> models)
        {
            foreach (TModel tModel in models ?? [])
            {
                Add(tModel);
            }
        }

        public TModel Find(Func<TModel, bool> func)
        {
            int index = IndexOf(func);
            return index < 0 ? default : this[index].Model;
        }

        public int IndexOf(Func<TModel, bool> func)
        {
            for (int index = 0; index < Count; index++)
            {
                if (func(this[index].Model))
                {
                    return index;
                }
            }

            return -1;
        }

        public IEnumerable<TModel> GetSelectedItems()
        {
            return this.Where(item => item.IsSelected).Select(item => item.Model);
        }

        public TItem FirstSelectedEntry()
        {
            return this.FirstOrDefault(item => item.IsSelected);
        }

        public void SelectAllItems(bool bSelect)
        {
            foreach (TItem item in this.ToList())
            {
                item.IsSelected = bSelect;
            }
        }

        public IEnumerable<TModel> GetCheckedItems()
        {
            return this.Where(IsChecked).Select(item => item.Model);
        }

        /// <summary>Checks each item whose model passes func and unchecks the others.</summary>
        public void SetCheckedItems(Func<TModel, bool> func)
        {
            foreach (TItem item in this.ToList())
            {
                if (item is ICheckItem itemCheck)
                {
                    itemCheck.IsChecked = func(item.Model);
                }
            }
        }

        protected virtual void OnSelectionChanged(TItem item)
        {
        }

        protected virtual void OnCheckChanged(TItem item)
        {
        }

        protected virtual void OnEditChanged(TItem item)
        {
        }

        protected override void OnItemAdded(TItem tModelView)
        {
            tModelView.Owner = this;
            base.OnItemAdded(tModelView);
        }

        protected override void OnItemRemoving(TItem tModelView)
        {
            tModelView.Owner = null;
            base.OnItemRemoving(tModelView);
        }

        protected override void OnListClearing()
        {
            foreach (TItem item in this)
            {
                item.Owner = null;
            }

            base.OnListClearing();
        }

        protected int IndexOfModel(TModel tModel)
        {
            return IndexOf(model => _match(model, tModel));
        }

        /// <summary>Moves the item at index to its place in the sort order.</summary>
        protected void Reposition(int index)
        {
            if (_sortComparer == null)
            {
                return;
            }

            TModel tModel = this[index].Model;
            int indexTo = index;
            while (indexTo > 0 && _sortComparer.Compare(this[indexTo - 1].Model, tModel) > 0)
            {
                indexTo--;
            }

            while (indexTo >= index && indexTo < Count - 1 && _sortComparer.Compare(this[indexTo + 1].Model, tModel) < 0)
            {
                indexTo++;
            }

            if (indexTo != index)
            {
                Move(index, indexTo);
            }
        }

        private int InsertModel(int index, TModel tModel)
        {
            if (_sortComparer != null)
            {
                int indexHigh = Count;
                index = 0;
                while (index < indexHigh)
                {
                    int indexMiddle = (index + indexHigh) / 2;
                    if (_sortComparer.Compare(this[indexMiddle].Model, tModel) <= 0)
                    {
                        index = indexMiddle + 1;
                    }
                    else
                    {
                        indexHigh = indexMiddle;
                    }
                }
            }

            base.Insert(index, _create(tModel));
            return index;
        }

        private static bool IsChecked(TItem item)
        {
            return (item as ICheckItem)?.IsChecked == true;
        }

        void IItemOwner<TModel>.OnItemChanged(ItemSelect<TModel> item, string strPropertyName, bool bModel)
        {
            TItem tItem = (TItem)item;
            if (bModel)
            {
                ItemPropertyChanged?.Invoke(this, new ItemPropertyChangedEventArgs<TModel, TItem>(tItem, strPropertyName));
            }
            else if (strPropertyName == nameof(item.IsSelected))
            {
                OnSelectionChanged(tItem.IsSelected ? tItem : FirstSelectedEntry());
            }
            else if (strPropertyName == nameof(ICheckItem.IsChecked))
            {
                OnCheckChanged(tItem);
            }
            else
            {
                OnEditChanged(tItem);
            }
        }
    }
}
