/*
 * Merges several folders into one destination folder given by path, all inside one large update.
 * Execute resolves the destination through a TreeNavigator, creating missing folders, and moves
 * the pages of every other listed folder into it. Once all transfers are done, it deletes those
 * folders, marks links modified for the whole list and cleans orphaned folders. Keeping transfer
 * and deletion in separate passes means no folder is deleted before every transfer has run.
 */
using WelmeLio.Core.Architecture.AsyncWorker;
using WelmeLio.Core.Architecture.Interface;
using WelmeLio.Core.Data.Model.Structure.Extras;
using System;
using System.Collections.Generic;
using VelriTro.Engine.AsyncOperation.GUIOperation;
using VelriTro.Engine.Constant;
using VelriTro.Engine.Interfaces;
using VelriTro.Storage.Contract.Common;
using VelriTro.Storage.Contract.Interface.Storage;
using VelriTro.Storage.Contract.Model.Parameter;
using VelriTro.Storage.Contract.Model.Storage;
using VelriTro.Storage.Contract.Structure;

namespace VelriTro.Engine.Actions.Update.Folder
{
    class FolderMergeParams
    {
        public AsyncExchangeUpdate Exchange { get; set; }
        /// <summary>
        /// The destination may itself be in this list; both loops skip it by ID.
        /// </summary>
        public List<VelriTro.Storage.Contract.Model.Storage.Folder> FoldersMerge { get; set; }
        public string FolderDest { get; set; }
    }

    public class FolderMergeResult : IRefreshResult, IMessageResult
    {
        public string Message { get; set; }
        public DisplayElements Elements
        {
            get
            {
                return (DisplayElements.Folders | DisplayElements.LinkList);
            }
        }
    }

    class FolderMergeAction : IAsynAction<FolderMergeParams, FolderMergeResult>
    {
        public void Initialise(Monitor<FolderMergeParams, FolderMergeResult> monitor)
        {
            monitor.SetMessageTemplate("Folder Merge: <%Status%>");
        }

        public void Execute(Monitor<FolderMergeParams, FolderMergeResult> monitor)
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

                    // With the true flag, missing folders on the path are created through
                    // CreateFolder. A null return skips the merge, but orphan cleanup and the
                    // result message still follow.
                    VelriTro.Storage.Contract.Model.Storage.Folder folder = treeNavigator.MoveTo(monitor.Parameter.FolderDest, true);

                    if (folder != null)
                    {
                        foreach (VelriTro.Storage.Contract.Model.Storage.Folder folderMerge in monitor.Parameter.FoldersMerge)
                        {
                            // Skipping the destination prevents it from transferring to itself and
                            // then being deleted in the second pass.
                            if (folderMerge.ID != folder.ID)
                                linkerStorage.LinkFolderStorage.TransferPages(folderMerge.ID, folder.ID, true);
                        }

                        foreach (VelriTro.Storage.Contract.Model.Storage.Folder folderMerge in monitor.Parameter.FoldersMerge)
                        {
                            if (folderMerge.ID != folder.ID)
                                linkerStorage.FolderStorage.DeleteItem(folderMerge);
                        }

                        // Receives the full list, including the destination if the caller listed
                        // it.
                        linkerStorage.LinkEditStorage.UpdateLinksModified(monitor.Parameter.FoldersMerge);
                    }

                    linkerStorage.CleanOrphanedFolders();

                    // The count is the list size, so it includes a listed destination and is
                    // reported even when no merge ran.
                    monitor.Result = new FolderMergeResult { Message = $"{monitor.Parameter.FoldersMerge.Count} folders merged to '{monitor.Parameter.FolderDest}'" };
                }
            }
        }

        public void Abandon()
        {

        }

        /// <summary>
        /// Factory the navigator uses for missing path segments: parent is the current location,
        /// depth is the navigator's current depth.
        /// </summary>
        private VelriTro.Storage.Contract.Model.Storage.Folder CreateFolder(TreeNavigator<Guid, VelriTro.Storage.Contract.Model.Storage.Folder> treeNavigator, string strName)
        {
            VelriTro.Storage.Contract.Model.Storage.Folder folder = VelriTro.Storage.Contract.Model.Storage.Folder.Create(treeNavigator.Location.ID, strName);
            folder.Depth = treeNavigator.Depth;
            return folder;
        }
    }
}
