/*
 * Copies a folder and its whole subtree, with the links in each folder, to a new folder under a
 * destination path in link storage. Execute builds a TreeNavigator over folder storage that makes
 * new folders through CreateFolder and cleans names with FolderHelper.CleanFolderPath. It then
 * creates the copy root, named after the source, under the destination. _CopyFolder copies one
 * folder's links into the navigator's current location, then enters each child by name, recurses
 * and exits, so the navigator's position must track the recursion exactly. The copy root's ID is
 * kept in a field so the walk can skip the new copy when the destination lies inside the source.
 */
using System;
using VelriTro.Engine.AsyncOperation.GUIOperation;
using WelmeLio.Core.Architecture.Interface;
using WelmeLio.Core.Architecture.AsyncWorker;
using VelriTro.Storage.Contract.Interface.Storage.ListView;
using WelmeLio.Core.Data.Model.Structure.Extras;
using VelriTro.Storage.Contract.Model.Storage;
using VelriTro.Storage.Contract.Interface.Storage;
using VelriTro.Storage.Contract.Common;

namespace VelriTro.Engine.Actions.Update.Folder
{
    class FolderCopyAction : IAsynAction<FolderCopyParams, FolderCopyResult>
    {
        /// <summary>
        /// Set in Execute before the recursion starts and read by _CopyFolder; it is instance state
        /// shared by both methods.
        /// </summary>
        private Guid _guidCopyRoot = Guid.Empty;
        public void Initialise(Monitor<FolderCopyParams, FolderCopyResult> monitor)
        {
            monitor.SetMessageTemplate("Folder Copy: <%Status%>");
        }

        public void Execute(Monitor<FolderCopyParams, FolderCopyResult> monitor)
        {
            using (IVelriTroStorage linkerStorage = monitor.Parameter.Exchange.LinkStorageOpen())
            {
                using (linkerStorage.EnterLargeLinkUpdate())
                {
                    TreeNavigator<Guid, VelriTro.Storage.Contract.Model.Storage.Folder> treeNavigator
                        = new TreeNavigator<Guid, VelriTro.Storage.Contract.Model.Storage.Folder>(
                            linkerStorage.FolderStorage,
                            VelriTro.Storage.Contract.Model.Storage.Folder.CreateHome(),
                            CreateFolder,
                            (string strName) => { return FolderHelper.CleanFolderPath(strName); });

                    VelriTro.Storage.Contract.Model.Storage.Folder folderSource;

                    // An empty ID stands for the home folder, which is built with CreateHome
                    // instead of being fetched from storage.
                    if (monitor.Parameter.FolderCopy.ID == Guid.Empty)
                    {
                        folderSource = VelriTro.Storage.Contract.Model.Storage.Folder.CreateHome();
                    }
                    else
                    {
                        folderSource = linkerStorage.FolderStorage.GetItem(monitor.Parameter.FolderCopy.ID);
                    }

                    // The source's path is taken for the result message before the navigator moves
                    // away.
                    treeNavigator.MoveTo(folderSource.ID);
                    string strPath = treeNavigator.MakePath();
                    // The copy root is the destination path plus the source's name; for example,
                    // copying "News" to "/Work" targets "/Work/News". The true flag lets the
                    // navigator create missing folders.
                    treeNavigator.MoveTo(monitor.Parameter.FolderDest + "/" + folderSource.Name, true);
                    _guidCopyRoot = treeNavigator.Location.ID;

                    // The recursion starts with the navigator standing on the copy root, which is
                    // where the source's own links land.
                    _CopyFolder(monitor, linkerStorage, treeNavigator, folderSource);
                    monitor.Result = new FolderCopyResult { FolderCopy = monitor.Parameter.FolderCopy, Message = "Folder '" + strPath + "' copied to '" + monitor.Parameter.FolderDest + "', '" + folderSource.Name + "'" };
                }
            }
        }

        public void Abandon()
        {

        }

        /// <summary>
        /// Each call copies one level: links first, then every child in turn, with the navigator
        /// already positioned on the matching target folder.
        /// </summary>
        private void _CopyFolder(WelmeLio.Core.Architecture.Interface.IMonitor monitor, IVelriTroStorage linkerStorage, TreeNavigator<Guid, VelriTro.Storage.Contract.Model.Storage.Folder> treeNavigator, VelriTro.Storage.Contract.Model.Storage.Folder folderSource)
        {
            if (folderSource != null)
            {
                int iCount = 0;

                // The target is taken from the navigator, so the caller must Enter the matching
                // child before each recursive call.
                VelriTro.Storage.Contract.Model.Storage.Folder folderLocation = treeNavigator.Location;
                ILinkViewFetch fetch = linkerStorage.CreateLinkViewFetchFolder(folderSource, null);
                ILinkViewUpdate update = linkerStorage.CreateLinkViewUpdateFolder(folderLocation);
                iCount = 0;

                // On cancellation the link loop breaks and the child loop returns, leaving
                // whatever was copied so far in storage.
                foreach (VelriTro.Storage.Contract.Structure.LinkURL url in fetch.FetchAllURLs())
                {
                    // Cancel operation if required
                    if (!monitor.Running)
                        break;

                    update.AddLink(url);
                    iCount++;
                }

                iCount = 0;
                // Children are fetched by the source ID, so the target tree mirrors the source
                // tree level by level.
                foreach (VelriTro.Storage.Contract.Model.Storage.Folder folderChild in linkerStorage.FolderStorage.FetchChildren(folderSource.ID))
                {
                    // Cancel operation if required
                    if (!monitor.Running)
                        return;

                    // Do not copy the new copy into itself
                    if (folderChild.ID == _guidCopyRoot)
                        continue;

                    // Enter finds or creates the child under the current location. Exit must
                    // follow the recursion so the next sibling is created under the same parent.
                    treeNavigator.Enter(folderChild.Name);
                    _CopyFolder(monitor, linkerStorage, treeNavigator, folderChild);
                    treeNavigator.Exit();
                    iCount++;
                }
            }
        }

        /// <summary>
        /// The navigator calls this for each missing folder: the new folder gets the current
        /// location as parent and the navigator's current Depth.
        /// </summary>
        private VelriTro.Storage.Contract.Model.Storage.Folder CreateFolder(TreeNavigator<Guid, VelriTro.Storage.Contract.Model.Storage.Folder> treeNavigator, string strName)
        {
            VelriTro.Storage.Contract.Model.Storage.Folder folder = VelriTro.Storage.Contract.Model.Storage.Folder.Create(treeNavigator.Location.ID, strName);
            folder.Depth = treeNavigator.Depth;
            return (folder);
        }
    }
}
