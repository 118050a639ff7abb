// Replacement of the maker's WelmeLio framework (not served): written from the project's callers.
using System.Collections.Generic;
using WelmeLio.Core.Collections.Events;

namespace WelmeLio.Core.Collections.Interfaces
{
    /// <summary>An indexed collection that tells of each change (see CollectionChangeAction).</summary>
    public interface IObservableCollectionIndexed<T> : IReadOnlyList<T>
    {
        event TypedEventHandler<IObservableCollectionIndexed<T>, CollectionChangeEventIndexedEventArgs<T>> CollectionChanged;
    }
}
