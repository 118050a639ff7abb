// Replacement of the maker's WelmeLio framework (not served): written from the project's callers.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using WelmeLio.Core.Collections.Events;
using WelmeLio.Core.Common;
using WelmeLio.Core.Data.Model.Shared;
using WelmeLio.Core.MVVM.ViewModelTree.Events;

namespace WelmeLio.Core.MVVM.ViewModelTree
{
    /// <summary>A node of a bound tree: a name, maybe a model, check and expand states, and children in name order.</summary>
    public class BoundTreeLeaf<T> : NotificationObject
    {
        private bool _bExpanded;
        private bool _bChecked;

        internal BoundTreeLeaf(string strName, T tModel, BoundTreeLeaf<T> parent)
        {
            Name = strName;
            Model = tModel;
            Parent = parent;
            Root = parent?.Root ?? (BoundTreeRoot<T>)this;
            Children = new BoundTreeLeafCollection<T>(this);
        }

        public string Name { get; }

        public T Model { get; internal set; }

        public bool HasItem => Model != null;

        public BoundTreeLeaf<T> Parent { get; }

        public BoundTreeLeafCollection<T> Children { get; }

        public bool IsExpanded
        {
            get => _bExpanded;
            set => SetAndNotify(ref _bExpanded, value);
        }

        public bool IsChecked
        {
            get => _bChecked;
            set
            {
                if (SetAndNotify(ref _bChecked, value))
                {
                    Root.OnNodeCheckChanged(this);
                }
            }
        }

        internal BoundTreeRoot<T> Root { get; }

        /// <summary>The node at a path below this one ('/' or '\' separated); the missing nodes are made, without a model.</summary>
        public BoundTreeLeaf<T> EnsurePath(string strPath)
        {
            BoundTreeLeaf<T> leaf = this;
            foreach (string strName in PathNames.Split(strPath))
            {
                leaf = leaf.Children.Add(strName, default, null);
            }

            return leaf;
        }

        /// <summary>Expands this node and the nodes less than intLayers below it; collapses the others.</summary>
        public void ExpandFirstLayers(int intLayers)
        {
            IsExpanded = intLayers > 0;
            foreach (BoundTreeLeaf<T> leaf in Children)
            {
                leaf.ExpandFirstLayers(intLayers - 1);
            }
        }
    }

    /// <summary>The top of a bound tree; enumerated, it gives itself, so that a tree view bound to it shows it as the top node.</summary>
    public class BoundTreeRoot<T> : BoundTreeLeaf<T>, IEnumerable<BoundTreeLeaf<T>>
    {
        public BoundTreeRoot(string strName, StringComparison comparison)
            : base(strName, default, null)
        {
            Comparison = comparison;
        }

        public event TypedEventHandler<BoundTreeRoot<T>, BoundTreeNodeChangeEventArgs<T>> NodeCheckChanged;

        internal StringComparison Comparison { get; }

        public IEnumerator<BoundTreeLeaf<T>> GetEnumerator()
        {
            yield return this;
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        internal void OnNodeCheckChanged(BoundTreeLeaf<T> leaf)
        {
            NodeCheckChanged?.Invoke(this, new BoundTreeNodeChangeEventArgs<T>(leaf));
        }
    }

    /// <summary>The children of a node, kept in name order (the root's comparison).</summary>
    public class BoundTreeLeafCollection<T> : ObservableCollection<BoundTreeLeaf<T>>
    {
        private readonly BoundTreeLeaf<T> _owner;

        internal BoundTreeLeafCollection(BoundTreeLeaf<T> owner)
        {
            _owner = owner;
        }

        /// <summary>
        /// The child of that name, made with the model when there is none; one that has no model yet takes it, one
        /// that has a model is given the new one's data by update(new, existing).
        /// </summary>
        public BoundTreeLeaf<T> Add(string strName, T tModel, Action<T, T> update)
        {
            int index = 0;
            int indexHigh = Count;
            while (index < indexHigh)
            {
                int indexMiddle = (index + indexHigh) / 2;
                BoundTreeLeaf<T> leaf = this[indexMiddle];
                int intCompare = string.Compare(leaf.Name, strName, _owner.Root.Comparison);
                if (intCompare == 0)
                {
                    if (!leaf.HasItem)
                    {
                        leaf.Model = tModel;
                    }
                    else if (tModel != null)
                    {
                        update?.Invoke(tModel, leaf.Model);
                    }

                    return leaf;
                }

                if (intCompare < 0)
                {
                    index = indexMiddle + 1;
                }
                else
                {
                    indexHigh = indexMiddle;
                }
            }

            BoundTreeLeaf<T> leafNew = new BoundTreeLeaf<T>(strName, tModel, _owner);
            Insert(index, leafNew);
            return leafNew;
        }
    }
}
