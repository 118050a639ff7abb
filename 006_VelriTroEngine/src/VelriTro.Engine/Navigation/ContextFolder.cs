/*
 * Turns folder IDs into display paths for a storage backend and caches each result. The
 * constructor wraps the backend's folder storage in a tree cache. The folder-link storage and a
 * tree navigator are created only on first use of FolderLinkStorage or GetFolderPath.
 * GetFolderPath stores every path it builds in a per-instance dictionary, so later calls for the
 * same ID skip navigation.
 */
using System;
using System.Collections.Generic;
using WelmeLio.Core.Data.Model.Interfaces.Identity;
using WelmeLio.Core.Data.Model.Interfaces.StorageTree;
using WelmeLio.Core.Data.Model.Structure.Extras;
using WelmeLio.Core.Data.Model.StoreCache;
using VelriTro.Storage.Contract.Common;
using VelriTro.Storage.Contract.Interface.Storage;
using VelriTro.Storage.Contract.Interface.Storage.Location;
using VelriTro.Storage.Contract.Model.Storage;

namespace VelriTro.Engine.Navigation
{
    public class ContextFolder
    {
        private readonly IVelriTroStorage                                                _linkerStorage;
        private readonly ITreeStorage<Guid, Folder>                                     _treeStorage;
        /// <summary>
        /// Maps a folder ID to its path and is filled only by GetFolderPath, with no removal, so a
        /// folder that is later renamed or moved still gets its first path from this instance.
        /// </summary>
        private readonly Dictionary<Guid, string>                                       _dictFolderCache = new Dictionary<Guid, string>();

        private IFolderLinkStorage                                                      _folderLinkStorage;
        private TreeNavigator<Guid, Folder>                                             _treeNavigator;

        public ContextFolder(IVelriTroStorage linkerStorage)
        {
            _linkerStorage = linkerStorage;
            _treeStorage = new TreeStorageCache<Guid, Folder>(_linkerStorage.FolderStorage);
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

        public string GetFolderPath(Guid guidID)
        {
            // Must run first: the navigator stays null until CheckFolderResources builds it.
            CheckFolderResources();
            string strPath;
            if (_dictFolderCache.TryGetValue(guidID, out strPath))
                return strPath;

            // MoveTo positions the shared navigator on the folder, and MakePath reads the path
            // from that position, so these two calls must stay together and in this order.
            _treeNavigator.MoveTo(guidID);
            strPath = _treeNavigator.MakePath();
            _dictFolderCache[guidID] = strPath;

            return strPath;
        }

        private void CheckFolderResources()
        {
            // The link-storage field also marks that the navigator exists, because both are set in
            // the same step.
            if (_folderLinkStorage == null)
            {
                _folderLinkStorage = _linkerStorage.LinkFolderStorage;
                _treeNavigator = new TreeNavigator<Guid, Folder>(_treeStorage, Folder.CreateHome(), CreateFolder, FolderHelper.CleanFolderPath);
            }
        }

        private Folder CreateFolder(TreeNavigator<Guid, Folder> treeNavigator, string strName)
        {
            // Passed to the navigator as its folder factory: the new folder takes the navigator's
            // current location as its parent and the navigator's current depth.
            Folder folder = Folder.Create(treeNavigator.Location.ID, strName);
            folder.Depth = treeNavigator.Depth;

            return folder;
        }
    }
}
