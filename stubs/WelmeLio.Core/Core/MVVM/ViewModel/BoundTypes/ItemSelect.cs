// Replacement of the maker's WelmeLio framework (not served): written from the project's callers.
using System.ComponentModel;
using System.Runtime.CompilerServices;
using WelmeLio.Core.Common;

namespace WelmeLio.Core.MVVM.ViewModel.BoundTypes
{
    /// <summary>A list told of its items' changes: a state (bModel false) or a property of the model behind the item.</summary>
    internal interface IItemOwner<TModel>
    {
        void OnItemChanged(ItemSelect<TModel> item, string strPropertyName, bool bModel);
    }

    internal interface ICheckItem
    {
        bool? IsChecked { get; set; }
    }

    /// <summary>The view of a model in a bound list; it can be selected, and tells its list of its changes and its model's.</summary>
    public class ItemSelect<TModel> : NotificationObject
    {
        private TModel _model;
        private object _owner;
        private bool _bSelected;

        public ItemSelect(TModel tModel)
        {
            _model = tModel;
        }

        public TModel Model
        {
            get => _model;
            internal set
            {
                Listen(false);
                _model = value;
                Listen(true);
                RaisePropertyChanged();
            }
        }

        /// <summary>The list that holds the item, or null.</summary>
        public object Owner
        {
            get => _owner;
            internal set
            {
                Listen(false);
                _owner = value;
                Listen(true);
            }
        }

        public bool IsSelected
        {
            get => _bSelected;
            set => SetState(ref _bSelected, value);
        }

        public TOwner LocalOwner<TOwner>()
            where TOwner : class
        {
            return _owner as TOwner;
        }

        /// <summary>Sets a state of the item, notifies it and tells the list.</summary>
        protected void SetState<T>(ref T field, T value, [CallerMemberName] string strPropertyName = null)
        {
            if (SetAndNotify(ref field, value, strPropertyName))
            {
                (_owner as IItemOwner<TModel>)?.OnItemChanged(this, strPropertyName, false);
            }
        }

        /// <summary>Called when a property of the model changes while the item is in a list.</summary>
        protected virtual void OnModelPropertyChanged(string propertyName)
        {
        }

        private void Listen(bool bListen)
        {
            if (_owner != null && _model is INotifyPropertyChanged notify)
            {
                notify.PropertyChanged -= Model_PropertyChanged;
                if (bListen)
                {
                    notify.PropertyChanged += Model_PropertyChanged;
                }
            }
        }

        private void Model_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            OnModelPropertyChanged(e.PropertyName);
            (_owner as IItemOwner<TModel>)?.OnItemChanged(this, e.PropertyName, true);
        }
    }

    /// <summary>A selectable item that can be put into editing (its name, in place).</summary>
    public class ItemEdit<TModel> : ItemSelect<TModel>
    {
        private bool _bEditing;

        public ItemEdit(TModel tModel)
            : base(tModel)
        {
        }

        public bool IsEditing
        {
            get => _bEditing;
            set => SetState(ref _bEditing, value);
        }
    }

    /// <summary>An item with a check box.</summary>
    public class ItemCheck<TModel> : ItemEdit<TModel>, ICheckItem
    {
        private bool? _bChecked = false;

        public ItemCheck(TModel tModel)
            : base(tModel)
        {
        }

        public bool? IsChecked
        {
            get => _bChecked;
            set => SetState(ref _bChecked, value);
        }
    }
}
