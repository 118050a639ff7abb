/*
 * Deletes a list of folders from link storage in one large update, then marks links affected by
 * those folders as modified and cleans up orphaned folders. The message reports how many folders
 * were requested for deletion.
 */
using System.Collections.Generic;
using VelriTro.Engine.AsyncOperation.GUIOperation;
using VelriTro.Storage.Contract.Model.Storage;
using WelmeLio.Core.Architecture.Interface;
using WelmeLio.Core.Architecture.AsyncWorker;
using VelriTro.Storage.Contract.Interface.Storage.Relation;
using WelmeLio.Core.Data.Model.Structure.Extras;
using VelriTro.Engine.Constant;
using VelriTro.Engine.Interfaces;

namespace VelriTro.Engine.Actions.Update.Folder
{
    class FolderDeleteParams
    {
        public AsyncExchangeUpdate Exchange { get; set; }
        /// <summary>
        /// The folders are deleted one by one in list order; an empty list still runs the follow-up
        /// steps below.
        /// </summary>
        public List<Storage.Contract.Model.Storage.Folder> Folders { get; set; }
    }

    public class FolderDeleteResult : IRefreshResult, IMessageResult
    {
        public string Message { get; set; }
        public DisplayElements Elements
        {
            get
            {
                return (DisplayElements.Folders);
            }
        }
    }

    class FolderDeleteAction : IAsynAction<FolderDeleteParams, FolderDeleteResult>
    {
        public void Initialise(Monitor<FolderDeleteParams, FolderDeleteResult> monitor)
        {
            monitor.SetMessageTemplate("Folder Delete: <%Status%>");
        }

        public void Execute(Monitor<FolderDeleteParams, FolderDeleteResult> monitor)
        {
            using (VelriTro.Storage.Contract.Interface.Storage.IVelriTroStorage linkerStorage = monitor.Parameter.Exchange.LinkStorageOpen())
            {
                using (linkerStorage.EnterLargeLinkUpdate())
                {
                    foreach (VelriTro.Storage.Contract.Model.Storage.Folder folder in monitor.Parameter.Folders)
                    {
                        // Only the listed folders are deleted here; their descendants are not
                        // visited by this loop.
                        linkerStorage.FolderStorage.DeleteItem(folder);
                    }

                   // Runs after all deletes and receives the same list.
                   linkerStorage.LinkEditStorage.UpdateLinksModified(monitor.Parameter.Folders);
                    linkerStorage.CleanOrphanedFolders();

                    // The count is the size of the request list, not a count returned by storage.
                    monitor.Result = new FolderDeleteResult { Message = $"{monitor.Parameter.Folders.Count} folders deleted" };
                }
            }
        }

        public void Abandon()
        {

        }
    }
}
