// Replacement of the maker's WelmeLio framework (not served): written from the project's callers.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using WelmeLio.Core.Collections.Events;
using WelmeLio.Core.Collections.Interfaces;
using WelmeLio.Core.Data.Model.Interfaces.StorageTree;
using WelmeLio.Core.Data.Model.Shared;
using WelmeLio.Core.MVVM.ViewModelTreeSync.Events;

namespace WelmeLio.Core.MVVM.ViewModelTreeSync
{
    /// <summary>
    /// The top of a bound tree of stored items, kept in step with the store: nodes are found by key, one node is
    /// selected and one edited at a time. Enumerated, it gives itself (the top node of a tree view bound to it).
    /// </summary>
    public abstract class BoundTreeRootSync<TKey, TModel> : BoundTreeLeafSync<TKey, TModel>, IEnumerable<BoundTreeLeafSync<TKey, TModel>>
        where TModel : class, ITreeItem<TKey>, INamedItem
    {
        private readonly Dictionary<TKey, BoundTreeLeafSync<TKey, TModel>> _index = new Dictionary<TKey, BoundTreeLeafSync<TKey, TModel>>();
        private BoundTreeLeafSync<TKey, TModel> _leafEditing;
        private bool _bMoving;

        protected BoundTreeRootSync(TModel tModelRoot, StringComparison comparison)
            : base(null, null, tModelRoot)
        {
            Comparison = comparison;
        }

        public event TypedEventHandler<BoundTreeRootSync<TKey, TModel>, BoundTreeNodeSyncChangeEventArgs<TKey, TModel>> CurrentNodeChanged;

        public event TypedEventHandler<BoundTreeRootSync<TKey, TModel>, BoundTreeNodeSyncChangeEventArgs<TKey, TModel>> BeginEdit;

        public event TypedEventHandler<BoundTreeRootSync<TKey, TModel>, BoundTreeNodeSyncChangeEventArgs<TKey, TModel>> EndEdit;

        public event TypedEventHandler<BoundTreeRootSync<TKey, TModel>, BoundTreeSyncChangeEventArgs<TKey, TModel>> TreeChanged;

        public event TypedEventHandler<BoundTreeRootSync<TKey, TModel>, BoundTreeLeafSyncOpeningEventArgs<TKey, TModel>> TreeLeafOpening;

        /// <summary>The selected node, or null.</summary>
        public BoundTreeLeafSync<TKey, TModel> SelectedNode { get; private set; }

        internal StringComparison Comparison { get; }

        /// <summary>A new item named strName under treeLeafParent's item (not stored yet).</summary>
        public abstract TModel CreateItem(BoundTreeLeafSync<TKey, TModel> treeLeafParent, string strName);

        /// <summary>True for the key of an item not stored yet (and of the root's children's parent).</summary>
        public abstract bool IsEmptyIdentity(TKey identity);

        /// <summary>The node of the key (the root for the root's key or an empty one), or null.</summary>
        public BoundTreeLeafSync<TKey, TModel> LocateID(TKey identity)
        {
            if (IsEmptyIdentity(identity) || EqualityComparer<TKey>.Default.Equals(identity, ID))
            {
                return this;
            }

            return _index.TryGetValue(identity, out BoundTreeLeafSync<TKey, TModel> leaf) ? leaf : null;
        }

        /// <summary>The deepest node along a path below the root ('/' or '\' separated); with bExpand the nodes above it are expanded.</summary>
        public BoundTreeLeafSync<TKey, TModel> GotoBestPath(string strPath, bool bExpand)
        {
            BoundTreeLeafSync<TKey, TModel> leaf = this;
            foreach (string strName in PathNames.Split(strPath))
            {
                BoundTreeLeafSync<TKey, TModel> leafChild = leaf.Children.Find(strName);
                if (leafChild == null)
                {
                    break;
                }

                leaf = leafChild;
            }

            for (BoundTreeLeafSync<TKey, TModel> leafUp = leaf.Parent; bExpand && leafUp != null; leafUp = leafUp.Parent)
            {
                leafUp.IsExpanded = true;
            }

            return leaf;
        }

        /// <summary>Ends the editing of the node being edited (EndEdit).</summary>
        public void StopEdit()
        {
            if (_leafEditing != null)
            {
                _leafEditing.IsEditing = false;
            }
        }

        /// <summary>Expands the root and the nodes less than intLayers below it; collapses the others.</summary>
        public void ExpandFirstLayers(int intLayers)
        {
            Expand(this, intLayers);
        }

        /// <summary>
        /// Puts each item under the node of its parent: an item already in the tree is given the new data by
        /// update(new, shown), moved when its parent changed and put in its name order.
        /// </summary>
        public void Load(IEnumerable<TModel> models, Action<TModel, TModel> update)
        {
            List<TModel> listPending = new List<TModel>(models ?? Enumerable.Empty<TModel>());
            int intPending;
            do
            {
                intPending = listPending.Count;
                listPending.RemoveAll(tModel => LoadItem(tModel, update));
            }
            while (listPending.Count > 0 && listPending.Count < intPending);
        }

        public void Remove(TModel tModel)
        {
            RemoveLeaf(LocateID(tModel.ID));
        }

        public void Remove(IEnumerable<TKey> identities)
        {
            foreach (TKey identity in identities ?? Enumerable.Empty<TKey>())
            {
                RemoveLeaf(LocateID(identity));
            }
        }

        /// <summary>Removes the stored nodes whose key is not in keysKeep (nothing when it is null).</summary>
        public void RemoveNot(ICollection<TKey> keysKeep)
        {
            if (keysKeep != null)
            {
                AllSubItems().Where(leaf => !IsEmptyIdentity(leaf.ID) && !keysKeep.Contains(leaf.ID)).ToList().ForEach(RemoveLeaf);
            }
        }

        public IEnumerator<BoundTreeLeafSync<TKey, TModel>> GetEnumerator()
        {
            yield return this;
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        internal void OnLeafOpening(BoundTreeLeafSync<TKey, TModel> leaf)
        {
            TreeLeafOpening?.Invoke(this, new BoundTreeLeafSyncOpeningEventArgs<TKey, TModel>(leaf));
        }

        internal void OnLeafSelected(BoundTreeLeafSync<TKey, TModel> leaf)
        {
            if (leaf.IsSelected)
            {
                BoundTreeLeafSync<TKey, TModel> leafPrevious = SelectedNode;
                SelectedNode = leaf;
                if (leafPrevious != null && leafPrevious != leaf)
                {
                    leafPrevious.IsSelected = false;
                }

                CurrentNodeChanged?.Invoke(this, new BoundTreeNodeSyncChangeEventArgs<TKey, TModel>(leaf));
            }
            else if (SelectedNode == leaf)
            {
                SelectedNode = null;
                CurrentNodeChanged?.Invoke(this, new BoundTreeNodeSyncChangeEventArgs<TKey, TModel>(null));
            }
        }

        internal void OnLeafEditing(BoundTreeLeafSync<TKey, TModel> leaf)
        {
            if (leaf.IsEditing)
            {
                if (_leafEditing != null && _leafEditing != leaf)
                {
                    _leafEditing.IsEditing = false;
                }

                _leafEditing = leaf;
                BeginEdit?.Invoke(this, new BoundTreeNodeSyncChangeEventArgs<TKey, TModel>(leaf));
            }
            else if (_leafEditing == leaf)
            {
                _leafEditing = null;
                EndEdit?.Invoke(this, new BoundTreeNodeSyncChangeEventArgs<TKey, TModel>(leaf));
            }
        }

        internal void OnLeafAttached(BoundTreeLeafSync<TKey, TModel> leaf)
        {
            if (!_bMoving)
            {
                ReIndex(leaf, leaf.ID);
                TreeChanged?.Invoke(this, new BoundTreeSyncChangeEventArgs<TKey, TModel>(CollectionChangeAction.Add, leaf));
            }
        }

        /// <summary>A node left the tree: it and the nodes below it are dropped from the index, the selection and the editing.</summary>
        internal void OnLeafDetached(BoundTreeLeafSync<TKey, TModel> leaf)
        {
            if (_bMoving)
            {
                return;
            }

            foreach (BoundTreeLeafSync<TKey, TModel> leafGone in leaf.AllSubItems().Prepend(leaf).ToList())
            {
                if (_index.TryGetValue(leafGone.ID, out BoundTreeLeafSync<TKey, TModel> leafIndexed) && leafIndexed == leafGone)
                {
                    _index.Remove(leafGone.ID);
                }

                if (SelectedNode == leafGone)
                {
                    SelectedNode = null;
                }

                if (_leafEditing == leafGone)
                {
                    _leafEditing = null;
                }

                TreeChanged?.Invoke(this, new BoundTreeSyncChangeEventArgs<TKey, TModel>(CollectionChangeAction.Remove, leafGone));
            }

            leaf.Parent = null;
        }

        internal void ReIndex(BoundTreeLeafSync<TKey, TModel> leaf, TKey oldID)
        {
            if (_index.TryGetValue(oldID, out BoundTreeLeafSync<TKey, TModel> leafIndexed) && leafIndexed == leaf)
            {
                _index.Remove(oldID);
            }

            if (!IsEmptyIdentity(leaf.ID))
            {
                _index[leaf.ID] = leaf;
            }
        }

        private bool LoadItem(TModel tModel, Action<TModel, TModel> update)
        {
            BoundTreeLeafSync<TKey, TModel> leaf = LocateID(tModel.ID);
            BoundTreeLeafSync<TKey, TModel> leafParent = LocateID(tModel.ParentID);
            if (leaf == null)
            {
                if (leafParent == null)
                {
                    return false;
                }

                leafParent.Children.AddLeaf(new BoundTreeLeafSync<TKey, TModel>(this, leafParent, tModel));
                return true;
            }

            update?.Invoke(tModel, leaf.Model);
            if (leaf != this && leafParent != null && leafParent != leaf.Parent && !leafParent.IsUnder(leaf))
            {
                _bMoving = true;
                leaf.Parent.Children.Remove(leaf);
                leaf.Parent = leafParent;
                leafParent.Children.AddLeaf(leaf);
                _bMoving = false;
            }
            else if (leaf != this)
            {
                leaf.Parent.Children.Reposition(leaf);
            }

            return true;
        }

        private void RemoveLeaf(BoundTreeLeafSync<TKey, TModel> leaf)
        {
            if (leaf != null && leaf != this && leaf.IsUnder(this))
            {
                leaf.Parent.Children.Remove(leaf);
            }
        }

        private static void Expand(BoundTreeLeafSync<TKey, TModel> leaf, int intLayers)
        {
            leaf.IsExpanded = intLayers > 0;
            foreach (BoundTreeLeafSync<TKey, TModel> leafChild in leaf.Children)
            {
                Expand(leafChild, intLayers - 1);
            }
        }
    }
}
