/*
 * Resolves folder paths and tag names to stored Folder and Tag objects, creates missing ones on
 * request and remembers every lookup. The constructor wraps folder and tag storage in caches. Link
 * storage, folder-link storage, tag-link storage, the tree navigator and the name dictionaries are
 * fetched or built lazily by the Check methods the first time a member needs them. Every lookup,
 * by path, name or ID, writes into the loaded dictionaries, which back the Used counts and
 * enumerations. Each creation increments a New counter.
 */
using System;
using System.Collections.Generic;
using WelmeLio.Core.Architecture.Components.Interfaces;
using WelmeLio.Core.Data.Model.Formulators;
using WelmeLio.Core.Data.Model.Interfaces.Identity;
using WelmeLio.Core.Data.Model.Interfaces.StorageList;
using WelmeLio.Core.Data.Model.Interfaces.StorageTree;
using WelmeLio.Core.Data.Model.Structure.Extras;
using WelmeLio.Core.Data.Model.StoreCache;
using WelmeLio.Core.TextTable.Model.Entry;
using VelriTro.Engine.Shared;
using VelriTro.Storage.Contract.Common;
using VelriTro.Storage.Contract.Interface.Storage;
using VelriTro.Storage.Contract.Interface.Storage.Location;
using VelriTro.Storage.Contract.Interface.Storage.Relation;
using VelriTro.Storage.Contract.Model.Storage;

namespace VelriTro.Engine.Navigation
{
    public class ContextLocation
    {
        private readonly IVelriTroStorage                                                _linkerStorage;
        private readonly ITreeStorage<Guid, Folder>                                     _treeStorage;
        private readonly IListStorageNamed<Guid, Tag>                                   _tagStorage;

        private ILinkStorage                                                            _linkStorage;
        private IFolderLinkStorage                                                      _folderLinkStorage;
        private TreeNavigator<Guid, Folder>                                             _treeNavigator;
        private ITagLinkStorage                                                         _tagLinkStorage;

        /// <summary>
        /// Keyed by the path or name exactly as requested, and null results are stored too, so a
        /// miss is remembered; created in CheckFolderResources and CheckTagResources.
        /// </summary>
        private Dictionary<string, Folder>                                              _dictFoldersLoaded;
        private Dictionary<string, Tag>                                                 _dictTagsLoaded;

        /// <summary>
        /// Counts folders and tags actually created through this instance, not lookups.
        /// </summary>
        private int _newFolderCount;
        private int _newTagCount;

        public ContextLocation(IVelriTroStorage linkerStorage)
        {
            _linkerStorage = linkerStorage;
            _treeStorage = new TreeStorageCache<Guid, Folder>(_linkerStorage.FolderStorage);
            _tagStorage = new ListStorageNamedCache<Guid, Tag>(_linkerStorage.TagStorage);
        }

        public ILinkStorage LinkStorage
        {
            get
            {
                CheckLinkResources();
                return _linkStorage;
            }
        }

        public ITreeStorage<Guid, Folder> FolderStorage
        {
            get { return _treeStorage; }
        }

        public IFolderLinkStorage FolderLinkStorage
        {
            get
            {
                CheckFolderResources();

                return _folderLinkStorage;
            }
        }

        public IListStorageNamed<Guid, Tag> TagStorage
        {
            get { return _tagStorage; }
        }

        public ITagLinkStorage TagLinkStorage
        {
            get
            {
                CheckTagResources();
                return _tagLinkStorage;
            }
        }

        public int NewFolderCount { get { return _newFolderCount; } }

        public int UsedFolderCount
        {
            get
            {
                if (_dictFoldersLoaded == null)
                    return 0;
                else
                    return _dictFoldersLoaded.Count;
            }
        }

        public IEnumerable<Folder> FoldersUsed
        {
            get
            {
                // No folder lookup has happened yet, so the dictionary does not exist and an empty
                // array is returned.
                if (_dictFoldersLoaded == null)
                    return new Folder[0];

                return _dictFoldersLoaded.Values;
            }
        }

        public int NewTagCount { get { return _newTagCount; } }

        public int UsedTagCount
        {
            get
            {
                if (_dictTagsLoaded == null)
                    return 0;
                else
                    return _dictTagsLoaded.Count;
            }
        }

        public IEnumerable<Tag> TagsUsed
        {
            get
            {
                if (_dictTagsLoaded == null)
                    return new Tag[0];

                return _dictTagsLoaded.Values;
            }
        }

        public IEnumerable<Folder> ResolveFolders(IEnumerable<string> enumFolderPaths)
        {
            // Lazy iterator: lookups, and their caching, run only as the caller enumerates;
            // unknown paths are skipped without creating folders.
            foreach (string strPath in enumFolderPaths)
            {
                Folder folder = this.GetFolder(strPath, false);
                if (folder != null)
                    yield return folder;
            }
        }

        public IEnumerable<string> ResolveFoldersMissing(IEnumerable<string> enumFolderNames)
        {
            foreach (string strPath in enumFolderNames)
            {
                Folder folderFound = GetFolder(strPath, false);
                if (folderFound == null)
                    yield return strPath;
            }
        }

        public Folder GetFolder(string strPath, bool bCreate)
        {
            Folder folder = null;
            CheckFolderResources();
            // Navigation runs when the path was never looked up, or when it was cached as missing
            // and creation is now requested; any other cached entry, including a null with bCreate
            // false, returns without touching storage. Example: GetFolder("A/B", false) caches
            // null, then GetFolder("A/B", true) navigates again and may create it.
            if (!_dictFoldersLoaded.TryGetValue(strPath, out folder) || (bCreate && folder == null))
            {
                bool bCreated;
                // bCreated reports whether the navigator made a new folder, and only such calls
                // raise NewFolderCount.
                folder = _treeNavigator.MoveTo(strPath, bCreate, out bCreated);
                _dictFoldersLoaded[strPath] = folder;
                if (bCreated)
                    _newFolderCount++;
            }

            return folder;
        }

        public Folder GetFolder(Guid guidID)
        {
            Folder folder = null;
            CheckFolderResources();
            folder = _treeNavigator.MoveTo(guidID);
            string strPath = _treeNavigator.MakePath();
            // Caches the folder under the path the navigator builds for it, so a later GetFolder
            // with that exact string skips navigation.
            _dictFoldersLoaded[strPath] = folder;

            return folder;
        }

        public string GetFolderPath(Guid guidID)
        {
            Folder folder = null;
            CheckFolderResources();
            // Same steps as GetFolder(Guid) but returns the path; unlike
            // ContextFolder.GetFolderPath, this navigates on every call.
            folder = _treeNavigator.MoveTo(guidID);
            string strPath = _treeNavigator.MakePath();
            _dictFoldersLoaded[strPath] = folder;

            return strPath;
        }

        public IEnumerable<Tag> ResolveTags(IEnumerable<string> enumTagNames)
        {
            foreach (string strTagName in enumTagNames)
            {
                Tag tag = this.GetTag(strTagName, false);
                if (tag != null)
                    yield return tag;
            }
        }

        public IEnumerable<string> ResolveTagsMissing(IEnumerable<string> enumTagNames)
        {
            foreach (string strTagName in enumTagNames)
            {
                Tag tagFound = GetTag(strTagName, false);
                if (tagFound == null)
                    yield return strTagName;
            }
        }

        public Tag GetTag(string strName, bool bCreate)
        {
            Tag tag = null;
            CheckTagResources();
            // Same rule as GetFolder(string, bool): a cached null is retried only when bCreate is
            // true.
            if (!_dictTagsLoaded.TryGetValue(strName, out tag) || (bCreate && tag == null))
            {
                // Looks the name up in the cached tag list first, so a new tag is added only when
                // none exists, with a random color from the shared palette.
                tag = _tagStorage.FindItem(strName);
                if (bCreate && tag == null)
                {
                    tag = Tag.Create(strName, DisplayColorCollection.Instance.GetRandomColor());
                    _tagStorage.AddItem(tag);
                    _newTagCount++;
                }

                _dictTagsLoaded[strName] = tag;
            }

            return tag;
        }

        public Tag GetTag(Guid guidID)
        {
            Tag tag = null;
            CheckTagResources();
            tag = _tagStorage.GetItem(guidID);
            // Caches under the stored tag's name, so a following GetTag with that exact name and
            // bCreate false skips the storage lookup.
            _dictTagsLoaded[tag.Name] = tag;
            return tag;
        }

        private void CheckLinkResources()
        {
            if (_linkStorage == null)
            {
                _linkStorage = _linkerStorage.LinkEditStorage;
            }
        }

        private void CheckFolderResources()
        {
            // The folder-link field marks the whole group: the navigator and the folder dictionary
            // are built in this same step, so every member that uses them calls this first.
            if (_folderLinkStorage == null)
            {
                _folderLinkStorage = _linkerStorage.LinkFolderStorage;
                _treeNavigator = new TreeNavigator<Guid, Folder>(_treeStorage, Folder.CreateHome(), CreateFolder, FolderHelper.CleanFolderPath);

                _dictFoldersLoaded = new Dictionary<string, Folder>();
            }
        }

        private void CheckTagResources()
        {
            if (_tagLinkStorage == null)
            {
                // Likewise, the tag-link field marks that the tag dictionary exists.
                _tagLinkStorage = _linkerStorage.LinkTagStorage;

                _dictTagsLoaded = new Dictionary<string, Tag>();
            }
        }

        private Folder CreateFolder(TreeNavigator<Guid, Folder> treeNavigator, string strName)
        {
            // Passed to the navigator as its folder factory: the parent is the navigator's current
            // location, and the depth is its current depth.
            Folder folder = Folder.Create(treeNavigator.Location.ID, strName);
            folder.Depth = treeNavigator.Depth;

            return folder;
        }
    }
}
