// Replacement of the maker's WelmeLio framework (not served): written from the project's callers.
using System;

namespace WelmeLio.Core.MVVM.ViewModelTree.Events
{
    /// <summary>A node of a bound tree changed (its check).</summary>
    public class BoundTreeNodeChangeEventArgs<T> : EventArgs
    {
        public BoundTreeNodeChangeEventArgs(BoundTreeLeaf<T> item)
        {
            Item = item;
        }

        public BoundTreeLeaf<T> Item { get; }
    }
}
