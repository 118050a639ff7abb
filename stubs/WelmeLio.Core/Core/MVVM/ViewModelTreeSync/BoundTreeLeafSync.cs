// Replacement of the maker's WelmeLio framework (not served): written from the project's callers.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using WelmeLio.Core.Collections.Interfaces;
using WelmeLio.Core.Common;
using WelmeLio.Core.Data.Model.Interfaces.StorageTree;
using WelmeLio.Core.MVVM.Interface.DragDrop;

namespace WelmeLio.Core.MVVM.ViewModelTreeSync
{
    /// <summary>A node of a bound tree of stored items: the item, its children in name order, and its view states; data can be dropped on it.</summary>
    public class BoundTreeLeafSync<TKey, TModel> : NotificationObject, IDropableElement
        where TModel : class, ITreeItem<TKey>, INamedItem
    {
        private bool _bExpanded;
        private bool _bSelected;
        private bool _bEditing;

        internal BoundTreeLeafSync(BoundTreeRootSync<TKey, TModel> root, BoundTreeLeafSync<TKey, TModel> parent, TModel tModel)
        {
            Root = root ?? (BoundTreeRootSync<TKey, TModel>)this;
            Parent = parent;
            Model = tModel;
            Children = new BoundTreeLeafSyncCollection<TKey, TModel>(this);
        }

        public TModel Model { get; }

        public TKey ID => Model.ID;

        public string Name => Model.Name;

        public BoundTreeLeafSync<TKey, TModel> Parent { get; internal set; }

        public BoundTreeLeafSyncCollection<TKey, TModel> Children { get; }

        /// <summary>The path of this node below the root.</summary>
        public string LeafPath => GetPath(true);

        public bool IsExpanded
        {
            get => _bExpanded;
            set
            {
                if (SetAndNotify(ref _bExpanded, value) && value)
                {
                    Root.OnLeafOpening(this);
                }
            }
        }

        public bool IsSelected
        {
            get => _bSelected;
            set
            {
                if (SetAndNotify(ref _bSelected, value))
                {
                    Root.OnLeafSelected(this);
                }
            }
        }

        public bool IsEditing
        {
            get => _bEditing;
            set
            {
                if (SetAndNotify(ref _bEditing, value))
                {
                    Root.OnLeafEditing(this);
                }
            }
        }

        internal BoundTreeRootSync<TKey, TModel> Root { get; }

        /// <summary>The names from the top down to this node, '/' separated: the root's only with bIncludeRoot, this node's only with bIncludeSelf.</summary>
        public string GetPath(bool bIncludeSelf = false, bool bIncludeRoot = false)
        {
            List<string> listNames = new List<string>();
            for (BoundTreeLeafSync<TKey, TModel> leaf = bIncludeSelf ? this : Parent; leaf != null; leaf = leaf.Parent)
            {
                if (leaf.Parent != null || bIncludeRoot)
                {
                    listNames.Insert(0, leaf.Name);
                }
            }

            return string.Join("/", listNames);
        }

        /// <summary>Every node below this one.</summary>
        public IEnumerable<BoundTreeLeafSync<TKey, TModel>> AllSubItems()
        {
            return Children.SelectMany(leaf => leaf.AllSubItems().Prepend(leaf));
        }

        /// <summary>True when this node is leaf or below it.</summary>
        public bool IsUnder(BoundTreeLeafSync<TKey, TModel> leaf)
        {
            for (BoundTreeLeafSync<TKey, TModel> leafWalk = this; leafWalk != null; leafWalk = leafWalk.Parent)
            {
                if (leafWalk == leaf)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>Files the node under its item's key, which was oldID (as a new item gets its key when stored).</summary>
        public void ReIndex(TKey oldID)
        {
            Root.ReIndex(this, oldID);
        }
    }

    /// <summary>The children of a node, kept in name order (the root's comparison).</summary>
    public class BoundTreeLeafSyncCollection<TKey, TModel> : ObservableCollection<BoundTreeLeafSync<TKey, TModel>>
        where TModel : class, ITreeItem<TKey>, INamedItem
    {
        private readonly BoundTreeLeafSync<TKey, TModel> _owner;

        internal BoundTreeLeafSyncCollection(BoundTreeLeafSync<TKey, TModel> owner)
        {
            _owner = owner;
        }

        private StringComparison Comparison => _owner.Root.Comparison;

        /// <summary>The child of that name, or null.</summary>
        public BoundTreeLeafSync<TKey, TModel> Find(string strName)
        {
            return this.FirstOrDefault(leaf => string.Equals(leaf.Name, strName, Comparison));
        }

        /// <summary>Adds a child for a new item (made by the root's CreateItem) named strName, or "strName 2", "strName 3"... when taken.</summary>
        public BoundTreeLeafSync<TKey, TModel> AddNextName(string strName)
        {
            string strNextName = strName;
            for (int intCounter = 2; Find(strNextName) != null; intCounter++)
            {
                strNextName = strName + " " + intCounter;
            }

            return AddLeaf(new BoundTreeLeafSync<TKey, TModel>(_owner.Root, _owner, _owner.Root.CreateItem(_owner, strNextName)));
        }

        internal BoundTreeLeafSync<TKey, TModel> AddLeaf(BoundTreeLeafSync<TKey, TModel> leaf)
        {
            int index = Count;
            while (index > 0 && string.Compare(this[index - 1].Name, leaf.Name, Comparison) > 0)
            {
                index--;
            }

            Insert(index, leaf);
            return leaf;
        }

        /// <summary>Moves the child to its place in name order (after a rename).</summary>
        internal void Reposition(BoundTreeLeafSync<TKey, TModel> leaf)
        {
            int index = IndexOf(leaf);
            int indexTo = index;
            while (indexTo > 0 && string.Compare(this[indexTo - 1].Name, leaf.Name, Comparison) > 0)
            {
                indexTo--;
            }

            while (indexTo >= index && indexTo < Count - 1 && string.Compare(this[indexTo + 1].Name, leaf.Name, Comparison) < 0)
            {
                indexTo++;
            }

            if (indexTo != index)
            {
                Move(index, indexTo);
            }
        }

        protected override void InsertItem(int index, BoundTreeLeafSync<TKey, TModel> item)
        {
            base.InsertItem(index, item);
            _owner.Root.OnLeafAttached(item);
        }

        protected override void RemoveItem(int index)
        {
            BoundTreeLeafSync<TKey, TModel> leaf = this[index];
            base.RemoveItem(index);
            _owner.Root.OnLeafDetached(leaf);
        }

        protected override void ClearItems()
        {
            List<BoundTreeLeafSync<TKey, TModel>> listLeaves = this.ToList();
            base.ClearItems();
            listLeaves.ForEach(_owner.Root.OnLeafDetached);
        }
    }
}
