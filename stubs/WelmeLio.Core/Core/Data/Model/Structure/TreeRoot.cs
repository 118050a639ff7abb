// Replacement of the maker's WelmeLio framework (not served): written from the project's callers.
using System;
using System.Collections.Generic;
using WelmeLio.Core.Collections.Interfaces;
using WelmeLio.Core.Data.Model.Interfaces.StorageTree;
using WelmeLio.Core.Data.Model.Shared;

namespace WelmeLio.Core.Data.Model.Structure
{
    /// <summary>A node of a tree of stored items in memory: the item and its child nodes.</summary>
    public class TreeLeaf<TKey, T>
        where T : class, ITreeItem<TKey>, INamedItem
    {
        private readonly List<TreeLeaf<TKey, T>> _children = new List<TreeLeaf<TKey, T>>();

        internal TreeLeaf(TreeRoot<TKey, T> root, TreeLeaf<TKey, T> parent, T item)
        {
            Root = root ?? (TreeRoot<TKey, T>)this;
            Parent = parent;
            Item = item;
        }

        public TreeRoot<TKey, T> Root { get; }

        public TreeLeaf<TKey, T> Parent { get; }

        public T Item { get; internal set; }

        public TKey ID => Item.ID;

        public string Name => Item.Name;

        /// <summary>The names from below the root down to this node, '\' separated ("" for the root).</summary>
        public string LeafPath => Parent == null ? string.Empty : Parent.Parent == null ? Name : Parent.LeafPath + "\\" + Name;

        public IReadOnlyList<TreeLeaf<TKey, T>> Children => _children;

        /// <summary>The child whose item has that name (ignoring case), or null.</summary>
        public TreeLeaf<TKey, T> FindChild(string strName)
        {
            foreach (TreeLeaf<TKey, T> child in _children)
            {
                if (string.Equals(child.Name, strName, StringComparison.OrdinalIgnoreCase))
                {
                    return child;
                }
            }

            return null;
        }

        /// <summary>The child of that name, made by the root's CreateItem when there is none.</summary>
        public TreeLeaf<TKey, T> EnsureChild(string strName)
        {
            return FindChild(strName) ?? AddChild(Root.CreateItem(this, strName));
        }

        /// <summary>The node at a path ('/' or '\' separated) below this one, creating the missing nodes.</summary>
        public TreeLeaf<TKey, T> EnsurePath(string strPath)
        {
            TreeLeaf<TKey, T> leaf = this;
            foreach (string strName in PathNames.Split(strPath))
            {
                leaf = leaf.EnsureChild(strName);
            }

            return leaf;
        }

        /// <summary>Adds a node for an item that is a child of this node's item.</summary>
        public TreeLeaf<TKey, T> AddChild(T item)
        {
            TreeLeaf<TKey, T> leaf = new TreeLeaf<TKey, T>(Root, this, item);
            _children.Add(leaf);
            Root.Register(leaf);
            return leaf;
        }

        internal bool RemoveChild(TreeLeaf<TKey, T> leaf)
        {
            return _children.Remove(leaf);
        }
    }

    /// <summary>The top of a tree of stored items in memory; the subclass makes new items for names.</summary>
    public abstract class TreeRoot<TKey, T> : TreeLeaf<TKey, T>
        where T : class, ITreeItem<TKey>, INamedItem
    {
        private readonly Dictionary<TKey, TreeLeaf<TKey, T>> _byID = new Dictionary<TKey, TreeLeaf<TKey, T>>();

        protected TreeRoot(T rootItem)
            : base(null, null, rootItem)
        {
            _byID[rootItem.ID] = this;
        }

        /// <summary>Makes a new item of that name below the given node.</summary>
        public abstract T CreateItem(TreeLeaf<TKey, T> treeLeafParent, string strName);

        /// <summary>The node of the item with that key, or null.</summary>
        public TreeLeaf<TKey, T> Find(TKey id)
        {
            return id != null && _byID.TryGetValue(id, out TreeLeaf<TKey, T> leaf) ? leaf : null;
        }

        /// <summary>Builds the tree below the root from stored items (any order): each goes under the node of its parent.</summary>
        public void Load(IEnumerable<T> items)
        {
            List<T> waiting = new List<T>(items);
            bool bProgress = true;
            while (waiting.Count > 0 && bProgress)
            {
                bProgress = false;
                for (int i = 0; i < waiting.Count; i++)
                {
                    T item = waiting[i];
                    TreeLeaf<TKey, T> leafExisting = Find(item.ID);
                    if (leafExisting != null)
                    {
                        leafExisting.Item = item;
                    }
                    else
                    {
                        TreeLeaf<TKey, T> parent = Find(item.ParentID);
                        if (parent == null)
                        {
                            continue;
                        }

                        parent.AddChild(item);
                    }

                    waiting.RemoveAt(i--);
                    bProgress = true;
                }
            }
        }

        /// <summary>Takes a node and its subtree out of the tree.</summary>
        public bool Remove(TKey id)
        {
            TreeLeaf<TKey, T> leaf = Find(id);
            if (leaf == null || leaf.Parent == null)
            {
                return false;
            }

            Unregister(leaf);
            return leaf.Parent.RemoveChild(leaf);
        }

        internal void Register(TreeLeaf<TKey, T> leaf)
        {
            // New items have no key until stored: they are found by name only.
            if (leaf.Item != null && !EqualityComparer<TKey>.Default.Equals(leaf.ID, default))
            {
                _byID[leaf.ID] = leaf;
            }
        }

        private void Unregister(TreeLeaf<TKey, T> leaf)
        {
            foreach (TreeLeaf<TKey, T> child in leaf.Children)
            {
                Unregister(child);
            }

            _byID.Remove(leaf.ID);
        }
    }
}
