// Replacement of the maker's WelmeLio framework (not served): written from the project's callers.
using System;
using WelmeLio.Core.Collections.Events;
using WelmeLio.Core.Collections.Interfaces;
using WelmeLio.Core.Data.Model.Interfaces.StorageTree;

namespace WelmeLio.Core.MVVM.ViewModelTreeSync.Events
{
    /// <summary>A node of a synced tree became the current one (null when none is), or began or ended its editing.</summary>
    public class BoundTreeNodeSyncChangeEventArgs<TKey, TModel> : EventArgs
        where TModel : class, ITreeItem<TKey>, INamedItem
    {
        public BoundTreeNodeSyncChangeEventArgs(BoundTreeLeafSync<TKey, TModel> item)
        {
            Item = item;
        }

        public BoundTreeLeafSync<TKey, TModel> Item { get; }
    }

    /// <summary>A node came into (Add) or left (Remove) a synced tree.</summary>
    public class BoundTreeSyncChangeEventArgs<TKey, TModel> : EventArgs
        where TModel : class, ITreeItem<TKey>, INamedItem
    {
        public BoundTreeSyncChangeEventArgs(CollectionChangeAction changeAction, BoundTreeLeafSync<TKey, TModel> item)
        {
            ChangeAction = changeAction;
            Item = item;
        }

        public CollectionChangeAction ChangeAction { get; }

        public BoundTreeLeafSync<TKey, TModel> Item { get; }
    }

    /// <summary>A node of a synced tree is being expanded.</summary>
    public class BoundTreeLeafSyncOpeningEventArgs<TKey, TModel> : EventArgs
        where TModel : class, ITreeItem<TKey>, INamedItem
    {
        public BoundTreeLeafSyncOpeningEventArgs(BoundTreeLeafSync<TKey, TModel> item)
        {
            Item = item;
        }

        public BoundTreeLeafSync<TKey, TModel> Item { get; }
    }
}
