// Replacement of the maker's WelmeLio framework (not served): written from the project's callers.
using System;
using System.Collections.Generic;
using System.Linq;
using WelmeLio.Core.Collections.Events;
using WelmeLio.Core.Data.Model.Interfaces.StorageList;
using WelmeLio.Core.MVVM.ViewModel.BoundTypesSync;
using WelmeLio.Core.MVVM.ViewModelList;
using WelmeLio.Core.MVVM.ViewModelListSync.Events;

namespace WelmeLio.Core.MVVM.ViewModelListSync
{
    /// <summary>A list kept in step with the deltas of a store.</summary>
    public interface IListCollectionSync<TKey, TModel>
    {
        bool Clear();

        bool Update(IEnumerable<TModel> models, Action<TModel, TModel> update = null);

        int RemoveNot(ICollection<TKey> keysKeep);
    }

    /// <summary>
    /// A bound list of keyed models (matched by key) kept in step with a store: updated in place, pruned to the keys
    /// the store still has; one item at a time is edited (BeginEdit, EndEdit).
    /// </summary>
    public class BoundItemCollectionSync<TKey, TModel, TItem> : BoundItemCollectionBase<TModel, TItem>, IListCollectionSync<TKey, TModel>
        where TModel : IListItem<TKey>
        where TItem : ItemSelectSync<TKey, TModel>
    {
        private ItemEditSync<TKey, TModel> _itemEditing;
        private bool _bCancelEdit;

        protected BoundItemCollectionSync(Func<TModel, TItem> create)
            : base(create, (x, y) => EqualityComparer<TKey>.Default.Equals(x.ID, y.ID))
        {
        }

        public event TypedEventHandler<BoundItemCollectionSync<TKey, TModel, TItem>, BoundSelectChangeSyncEventArgs<TKey, TModel>> SelectionChanged;

        public event TypedEventHandler<BoundItemCollectionSync<TKey, TModel, TItem>, BoundCheckChangeSyncEventArgs<TKey, TModel>> CheckChanged;

        public event TypedEventHandler<BoundItemCollectionSync<TKey, TModel, TItem>, BoundSelectEditSyncEventArgs<TKey, TModel>> BeginEdit;

        public event TypedEventHandler<BoundItemCollectionSync<TKey, TModel, TItem>, BoundSelectEditSyncEventArgs<TKey, TModel>> EndEdit;

        public TModel Find(TKey key)
        {
            return Find(model => EqualityComparer<TKey>.Default.Equals(model.ID, key));
        }

        public int IndexOf(TKey key)
        {
            return IndexOf(model => EqualityComparer<TKey>.Default.Equals(model.ID, key));
        }

        /// <summary>
        /// Adds the models not in the list; for the others update copies the new model onto the one shown (without
        /// update the new model takes its place) and the item goes to its sorted place. True when any was added.
        /// </summary>
        public bool Update(IEnumerable<TModel> models, Action<TModel, TModel> update = null)
        {
            bool bAdded = false;
            foreach (TModel tModel in models)
            {
                int index = IndexOfModel(tModel);
                if (index < 0)
                {
                    Add(tModel);
                    bAdded = true;
                    continue;
                }

                if (update != null)
                {
                    update(tModel, this[index].Model);
                }
                else
                {
                    this[index].Model = tModel;
                }

                Reposition(index);
            }

            return bAdded;
        }

        /// <summary>Removes the items whose key is not in keysKeep (nothing when it is null); returns how many went.</summary>
        public int RemoveNot(ICollection<TKey> keysKeep)
        {
            return keysKeep == null ? 0 : RemoveAll(model => !keysKeep.Contains(model.ID));
        }

        /// <summary>Removes every item one by one (each removal is notified).</summary>
        public void RemoveAll()
        {
            RemoveAll(model => true);
        }

        public int RemoveAll(Func<TModel, bool> func)
        {
            int intRemoved = 0;
            for (int index = Count - 1; index >= 0; index--)
            {
                if (func(this[index].Model))
                {
                    RemoveAt(index);
                    intRemoved++;
                }
            }

            return intRemoved;
        }

        public void RemoveAll(IEnumerable<TModel> models)
        {
            foreach (TModel tModel in models.ToList())
            {
                Remove(tModel);
            }
        }

        public IEnumerable<TModel> GetAllItems()
        {
            return this.Select(item => item.Model);
        }

        public IEnumerable<TItem> GetSelected(Func<TModel, bool> func = null)
        {
            return this.Where(item => item.IsSelected && (func == null || func(item.Model)));
        }

        public int CountSelected(Func<TModel, bool> func)
        {
            return GetSelected(func).Count();
        }

        public int FirstSelectedIndex(Func<TModel, bool> func = null)
        {
            for (int index = 0; index < Count; index++)
            {
                if (this[index].IsSelected && (func == null || func(this[index].Model)))
                {
                    return index;
                }
            }

            return -1;
        }

        /// <summary>Ends the editing of the item being edited; EndEdit tells whether it was cancelled.</summary>
        public void CloseEdit(bool bCancel)
        {
            ItemEditSync<TKey, TModel> itemEditing = _itemEditing;
            if (itemEditing != null)
            {
                _bCancelEdit = bCancel;
                itemEditing.IsEditing = false;
                _itemEditing = null;
                _bCancelEdit = false;
            }
        }

        protected override void OnSelectionChanged(TItem item)
        {
            SelectionChanged?.Invoke(this, new BoundSelectChangeSyncEventArgs<TKey, TModel>(item));
        }

        protected override void OnCheckChanged(TItem item)
        {
            CheckChanged?.Invoke(this, new BoundCheckChangeSyncEventArgs<TKey, TModel>(item as ItemCheckSync<TKey, TModel>));
        }

        protected override void OnEditChanged(TItem item)
        {
            ItemEditSync<TKey, TModel> itemEdit = item as ItemEditSync<TKey, TModel>;
            if (itemEdit.IsEditing)
            {
                if (_itemEditing != null && _itemEditing != itemEdit)
                {
                    _itemEditing.IsEditing = false;
                }

                _itemEditing = itemEdit;
                BeginEdit?.Invoke(this, new BoundSelectEditSyncEventArgs<TKey, TModel>(itemEdit, false));
            }
            else if (_itemEditing == itemEdit)
            {
                _itemEditing = null;
                EndEdit?.Invoke(this, new BoundSelectEditSyncEventArgs<TKey, TModel>(itemEdit, _bCancelEdit));
            }
        }
    }
}
