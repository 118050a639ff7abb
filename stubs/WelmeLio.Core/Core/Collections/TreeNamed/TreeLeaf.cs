// Replacement of the maker's WelmeLio framework (not served): written from the project's callers.
using System;
using System.Collections;
using System.Collections.Generic;
using WelmeLio.Core.Data.Model.Shared;

namespace WelmeLio.Core.Collections.TreeNamed
{
    /// <summary>A named node of a tree in memory; it may hold an item and has named children.</summary>
    public class TreeLeaf<T>
    {
        public TreeLeaf(string strName)
            : this(strName, null)
        {
        }

        protected TreeLeaf(string strName, TreeLeaf<T> parent)
        {
            Name = strName;
            Parent = parent;
            Children = new TreeLeafCollection<T>(this);
        }

        public string Name { get; }

        public TreeLeaf<T> Parent { get; }

        public T Item { get; set; }

        public bool HasItem => Item != null;

        public TreeLeafCollection<T> Children { get; }

        /// <summary>The leaf at a path below this one ('/' or '\' separated), creating the missing leaves.</summary>
        public TreeLeaf<T> EnsurePath(string strPath)
        {
            TreeLeaf<T> leaf = this;
            if (string.IsNullOrEmpty(strPath))
            {
                return leaf;
            }

            foreach (string strName in PathNames.Split(strPath))
            {
                leaf = leaf.Children.Add(strName);
            }

            return leaf;
        }

        internal static TreeLeaf<T> CreateChild(string strName, TreeLeaf<T> parent)
        {
            return new TreeLeaf<T>(strName, parent);
        }
    }

    /// <summary>The top of a tree in memory.</summary>
    public class TreeRoot<T> : TreeLeaf<T>
    {
        public TreeRoot(string strName)
            : base(strName)
        {
        }
    }

    /// <summary>The children of a leaf, in the order they were added, found by name (exact, as stored names are).</summary>
    public class TreeLeafCollection<T> : IReadOnlyList<TreeLeaf<T>>
    {
        private readonly TreeLeaf<T> _owner;
        private readonly List<TreeLeaf<T>> _leaves = new List<TreeLeaf<T>>();
        private readonly Dictionary<string, TreeLeaf<T>> _byName = new Dictionary<string, TreeLeaf<T>>(StringComparer.Ordinal);

        internal TreeLeafCollection(TreeLeaf<T> owner)
        {
            _owner = owner;
        }

        public int Count => _leaves.Count;

        public TreeLeaf<T> this[int index] => _leaves[index];

        /// <summary>The child of that name, or null.</summary>
        public TreeLeaf<T> this[string strName] => strName != null && _byName.TryGetValue(strName, out TreeLeaf<T> leaf) ? leaf : null;

        /// <summary>The child of that name, added when there is none yet.</summary>
        public TreeLeaf<T> Add(string strName)
        {
            strName ??= string.Empty;
            if (!_byName.TryGetValue(strName, out TreeLeaf<T> leaf))
            {
                leaf = TreeLeaf<T>.CreateChild(strName, _owner);
                _byName.Add(strName, leaf);
                _leaves.Add(leaf);
            }

            return leaf;
        }

        public IEnumerator<TreeLeaf<T>> GetEnumerator()
        {
            return _leaves.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
