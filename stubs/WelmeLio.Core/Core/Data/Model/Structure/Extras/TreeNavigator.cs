// Replacement of the maker's WelmeLio framework (not served): written from the project's callers.
using System;
using System.Collections.Generic;
using System.Text;
using WelmeLio.Core.Collections.Interfaces;
using WelmeLio.Core.Data.Model.Enumerations;
using WelmeLio.Core.Data.Model.Interfaces.StorageTree;
using WelmeLio.Core.Data.Model.Shared;

namespace WelmeLio.Core.Data.Model.Structure.Extras
{
    /// <summary>
    /// Walks a stored tree by path: keeps the items from the root (the home item) down to the current Location,
    /// and creates the missing items of a path on request. Paths are names separated by '/' or '\', cleaned by the
    /// given function, and always taken from the root.
    /// </summary>
    public class TreeNavigator<TKey, T>
        where T : class, ITreeItem<TKey>, INamedItem
    {
        private readonly ITreeStorage<TKey, T> _storage;
        private readonly T _home;
        private readonly Func<TreeNavigator<TKey, T>, string, T> _createItem;
        private readonly Func<string, string> _cleanPath;
        private readonly List<T> _path = new List<T>();

        /// <param name="storage">The stored tree.</param>
        /// <param name="home">The root item; paths start below it.</param>
        /// <param name="createItem">Makes a new child of Location with the given name (added to storage by the navigator).</param>
        /// <param name="cleanPath">Cleans a path before it is split (may be null).</param>
        public TreeNavigator(ITreeStorage<TKey, T> storage, T home, Func<TreeNavigator<TKey, T>, string, T> createItem, Func<string, string> cleanPath)
        {
            _storage = storage ?? throw new ArgumentNullException(nameof(storage));
            _home = home ?? throw new ArgumentNullException(nameof(home));
            _createItem = createItem;
            _cleanPath = cleanPath;
            _path.Add(_home);
        }

        private TreeNavigator(TreeNavigator<TKey, T> copy)
        {
            _storage = copy._storage;
            _home = copy._home;
            _createItem = copy._createItem;
            _cleanPath = copy._cleanPath;
            _path.AddRange(copy._path);
        }

        public T Home => _home;

        /// <summary>The current item, or null after a move to a path or key that does not exist.</summary>
        public T Location => _path.Count > 0 ? _path[_path.Count - 1] : null;

        /// <summary>The depth of a child of Location: the number of items from the root to Location, both included.</summary>
        public int Depth => _path.Count;

        /// <summary>The items from the root to Location.</summary>
        public IReadOnlyList<T> Path => _path;

        public TreeNavigator<TKey, T> Clone()
        {
            return new TreeNavigator<TKey, T>(this);
        }

        /// <summary>Forgets the current path: Location is null until the next move.</summary>
        public void Clear()
        {
            _path.Clear();
        }

        /// <summary>Moves to a path from the root, creating the items that are missing.</summary>
        public T MoveTo(string strPath)
        {
            return MoveTo(strPath, true, out _);
        }

        /// <summary>Moves to a path from the root; missing items are created when bCreate is set, otherwise the move fails (Location null).</summary>
        public T MoveTo(string strPath, bool bCreate)
        {
            return MoveTo(strPath, bCreate, out _);
        }

        /// <summary>As MoveTo(path, create); bCreated tells whether any item was created.</summary>
        public T MoveTo(string strPath, bool bCreate, out bool bCreated)
        {
            _path.Clear();
            _path.Add(_home);
            return Descend(strPath, bCreate, out bCreated);
        }

        /// <summary>Moves to the item with that key (the root for the root's key); Location is null when it is not stored.</summary>
        public T MoveTo(TKey itemID)
        {
            _path.Clear();
            if (EqualityComparer<TKey>.Default.Equals(itemID, _home.ID))
            {
                _path.Add(_home);
                return _home;
            }

            List<T> stored = new List<T>(_storage.FetchPath(itemID) ?? new T[0]);
            if (stored.Count == 0 || !EqualityComparer<TKey>.Default.Equals(stored[stored.Count - 1].ID, itemID))
            {
                return null;
            }

            _path.Add(_home);
            foreach (T item in stored)
            {
                if (!EqualityComparer<TKey>.Default.Equals(item.ID, _home.ID))
                {
                    _path.Add(item);
                }
            }

            return Location;
        }

        /// <summary>Goes down from Location along a path (one or more names), creating what is missing.</summary>
        public T Enter(string strPath)
        {
            if (Location == null)
            {
                _path.Add(_home);
            }

            return Descend(strPath, true, out _);
        }

        /// <summary>Goes up one level (never above the root) and returns the new Location.</summary>
        public T Exit()
        {
            if (_path.Count > 1)
            {
                _path.RemoveAt(_path.Count - 1);
            }
            else if (_path.Count == 0)
            {
                _path.Add(_home);
            }

            return Location;
        }

        /// <summary>The child of Location with that name, without moving; null when there is none.</summary>
        public T Peek(string strName)
        {
            T location = Location;
            if (location == null || string.IsNullOrEmpty(strName))
            {
                return null;
            }

            return _storage.GetChild(location.ID, strName);
        }

        /// <summary>True when the item is Location or one of its ancestors.</summary>
        public bool Contains(T item)
        {
            if (item == null)
            {
                return false;
            }

            foreach (T pathItem in _path)
            {
                if (EqualityComparer<TKey>.Default.Equals(pathItem.ID, item.ID))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>The names from below the root to Location, separated by '/'; empty at the root, null when there is no Location.</summary>
        public string MakePath()
        {
            if (_path.Count == 0)
            {
                return null;
            }

            StringBuilder sbPath = new StringBuilder();
            for (int i = 1; i < _path.Count; i++)
            {
                if (sbPath.Length > 0)
                {
                    sbPath.Append('/');
                }

                sbPath.Append(_path[i].Name);
            }

            return sbPath.ToString();
        }

        private T Descend(string strPath, bool bCreate, out bool bCreated)
        {
            bCreated = false;
            foreach (string strName in SplitPath(strPath))
            {
                if (Step(strName, bCreate) == PathStep.Missing)
                {
                    _path.Clear();
                    return null;
                }

                bCreated |= _lastStep == PathStep.Created;
            }

            return Location;
        }

        private PathStep _lastStep;

        /// <summary>Goes down one level to the child of that name, creating it when allowed.</summary>
        private PathStep Step(string strName, bool bCreate)
        {
            T location = Location;
            T child = _storage.GetChild(location.ID, strName);
            _lastStep = PathStep.Found;
            if (child == null)
            {
                if (!bCreate || _createItem == null)
                {
                    _lastStep = PathStep.Missing;
                    return _lastStep;
                }

                T created = _createItem(this, strName);
                child = _storage.AddItem(location.ID, created) ?? created;
                _lastStep = PathStep.Created;
            }

            _path.Add(child);
            return _lastStep;
        }

        private IEnumerable<string> SplitPath(string strPath)
        {
            if (string.IsNullOrEmpty(strPath))
            {
                yield break;
            }

            foreach (string strName in PathNames.Split(_cleanPath != null ? _cleanPath(strPath) : strPath))
            {
                yield return strName;
            }
        }
    }
}
