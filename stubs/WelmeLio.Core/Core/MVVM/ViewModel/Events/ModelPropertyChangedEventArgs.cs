// Replacement of the maker's WelmeLio framework (not served): written from the project's callers.
using System.ComponentModel;

namespace WelmeLio.Core.MVVM.ViewModel.Events
{
    public delegate void ModelPropertyChangedDelegate<T>(object sender, ModelPropertyChangedEventArgs<T> args);

    /// <summary>A property of a model in a bound list changed.</summary>
    public class ModelPropertyChangedEventArgs<T> : PropertyChangedEventArgs
    {
        public ModelPropertyChangedEventArgs(T tModel, string strPropertyName)
            : base(strPropertyName)
        {
            Model = tModel;
        }

        public T Model { get; }
    }

    /// <summary>A property of the model behind a bound item changed.</summary>
    public class ItemPropertyChangedEventArgs<TModel, TItem> : PropertyChangedEventArgs
    {
        public ItemPropertyChangedEventArgs(TItem tViewModel, string strPropertyName)
            : base(strPropertyName)
        {
            ViewModel = tViewModel;
        }

        public TItem ViewModel { get; }
    }
}
