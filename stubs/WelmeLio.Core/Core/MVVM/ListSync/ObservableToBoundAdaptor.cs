// Replacement of the maker's WelmeLio framework (not served): written from the project's callers.
using System;
using WelmeLio.Core.Collections.Events;
using WelmeLio.Core.Collections.Interfaces;
using WelmeLio.Core.MVVM.ViewModel.BoundTypes;
using WelmeLio.Core.MVVM.ViewModelList;

namespace WelmeLio.Core.MVVM.ListSync
{
    /// <summary>Keeps a bound list of TItem in step with an observable collection of models until disposed.</summary>
    public class ObservableToBoundAdaptor<TModel, TItem> : IDisposable
        where TItem : ItemSelect<TModel>
    {
        private IObservableCollectionIndexed<TModel> _source;
        private readonly IBoundItemCollection<TModel> _target;

        /// <param name="bLoad">Fill the bound list with the source's models now (it is emptied first).</param>
        public ObservableToBoundAdaptor(IObservableCollectionIndexed<TModel> source, IBoundItemCollection<TModel> target, bool bLoad)
        {
            _source = source;
            _target = target;
            if (bLoad)
            {
                target.Clear();
                for (int index = 0; index < source.Count; index++)
                {
                    target.Insert(index, source[index]);
                }
            }

            source.CollectionChanged += Source_CollectionChanged;
        }

        public void Dispose()
        {
            if (_source != null)
            {
                _source.CollectionChanged -= Source_CollectionChanged;
                _source = null;
            }
        }

        private void Source_CollectionChanged(IObservableCollectionIndexed<TModel> sender, CollectionChangeEventIndexedEventArgs<TModel> args)
        {
            switch (args.ChangeAction)
            {
                case CollectionChangeAction.Add:
                    _target.Insert(args.Index, args.Item);
                    break;
                case CollectionChangeAction.Remove:
                    _target.Remove(args.Item);
                    break;
                case CollectionChangeAction.Moved:
                    _target.Move(args.Index, args.NewIndex);
                    break;
                case CollectionChangeAction.Clear:
                    _target.Clear();
                    break;
            }
        }
    }
}
