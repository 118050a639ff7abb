// Replacement of the maker's WelmeLio framework (not served): written from the project's callers.
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using WelmeLio.Core.MVVM.ViewModel.Events;

namespace WelmeLio.Core.MVVM.ViewModel
{
    /// <summary>A bindable list that tells subclasses of each item added, removed or cleared, and relays changes of its models.</summary>
    public class BoundCollection<T> : ObservableCollection<T>
    {
        public event ModelPropertyChangedDelegate<T> ModelPropertyChanged;

        /// <summary>Grows with each change of the list (added, removed, moved, replaced or cleared items).</summary>
        public int ChangeCount { get; private set; }

        /// <summary>Adds the items; null adds nothing.</summary>
        public void Load(IEnumerable<T> items)
        {
            foreach (T item in items ?? [])
            {
                Add(item);
            }
        }

        /// <summary>Empties the list; true when it held anything.</summary>
        public new bool Clear()
        {
            bool bHadItems = Count > 0;
            base.Clear();
            return bHadItems;
        }

        protected virtual void OnItemAdded(T tModelView)
        {
        }

        protected virtual void OnItemRemoving(T tModelView)
        {
        }

        protected virtual void OnListClearing()
        {
        }

        protected void OnModelPropertyChanged(T tModel, string strPropertyName)
        {
            ModelPropertyChanged?.Invoke(this, new ModelPropertyChangedEventArgs<T>(tModel, strPropertyName));
        }

        protected override void InsertItem(int index, T item)
        {
            base.InsertItem(index, item);
            OnItemAdded(item);
        }

        protected override void SetItem(int index, T item)
        {
            OnItemRemoving(this[index]);
            base.SetItem(index, item);
            OnItemAdded(item);
        }

        protected override void RemoveItem(int index)
        {
            OnItemRemoving(this[index]);
            base.RemoveItem(index);
        }

        protected override void ClearItems()
        {
            OnListClearing();
            base.ClearItems();
        }

        protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            ChangeCount++;
            base.OnCollectionChanged(e);
        }
    }
}
