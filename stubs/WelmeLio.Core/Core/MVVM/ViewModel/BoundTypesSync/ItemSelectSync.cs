// Replacement of the maker's WelmeLio framework (not served): written from the project's callers.
using WelmeLio.Core.Data.Model.Interfaces.StorageList;
using WelmeLio.Core.MVVM.ViewModel.BoundTypes;

namespace WelmeLio.Core.MVVM.ViewModel.BoundTypesSync
{
    /// <summary>The view of a keyed model in a list kept in step with its store.</summary>
    public class ItemSelectSync<TKey, TModel> : ItemSelect<TModel>
        where TModel : IListItem<TKey>
    {
        public ItemSelectSync(TModel tModel)
            : base(tModel)
        {
        }

        public TKey ID => Model.ID;
    }

    public class ItemEditSync<TKey, TModel> : ItemSelectSync<TKey, TModel>
        where TModel : IListItem<TKey>
    {
        private bool _bEditing;

        public ItemEditSync(TModel tModel)
            : base(tModel)
        {
        }

        public bool IsEditing
        {
            get => _bEditing;
            set => SetState(ref _bEditing, value);
        }
    }

    public class ItemCheckSync<TKey, TModel> : ItemEditSync<TKey, TModel>, ICheckItem
        where TModel : IListItem<TKey>
    {
        private bool? _bChecked = false;

        public ItemCheckSync(TModel tModel)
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
