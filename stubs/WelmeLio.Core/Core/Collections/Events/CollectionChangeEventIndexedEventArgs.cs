// Replacement of the maker's WelmeLio framework (not served): written from the project's callers.
using System;

namespace WelmeLio.Core.Collections.Events
{
    /// <summary>An event whose handlers are given the typed sender.</summary>
    public delegate void TypedEventHandler<in TSender, in TArgs>(TSender sender, TArgs args);

    /// <summary>A change of an indexed collection: the item (when there is one), its index and, for a move, the index it went to.</summary>
    public class CollectionChangeEventIndexedEventArgs<T> : EventArgs
    {
        public CollectionChangeEventIndexedEventArgs(CollectionChangeAction changeAction, int intIndex, int intNewIndex, T item)
        {
            ChangeAction = changeAction;
            Index = intIndex;
            NewIndex = intNewIndex;
            Item = item;
        }

        public CollectionChangeAction ChangeAction { get; }

        public int Index { get; }

        public int NewIndex { get; }

        public T Item { get; }
    }
}
