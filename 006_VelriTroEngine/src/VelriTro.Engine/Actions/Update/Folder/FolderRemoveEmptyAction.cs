/*
 * Removes empty folders from link storage and then cleans orphaned folders, both inside one large
 * update. The message reports the count returned by RemoveEmptyFolders, and the result asks for a
 * folder refresh.
 */
using VelriTro.Engine.AsyncOperation.GUIOperation;
using VelriTro.Storage.Contract.Model.Storage;
using WelmeLio.Core.Architecture.Interface;
using WelmeLio.Core.Architecture.AsyncWorker;
using WelmeLio.Core.Data.Model.Structure.Extras;
using VelriTro.Engine.Constant;
using VelriTro.Engine.Interfaces;

namespace VelriTro.Engine.Actions.Update.Folder
{
    class FolderRemoveEmptyParams
    {
        public AsyncExchangeUpdate Exchange { get; set; }
    }

    public class FolderRemoveEmptyResult : IRefreshResult, IMessageResult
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

    class FolderRemoveEmptyAction : IAsynAction<FolderRemoveEmptyParams, FolderRemoveEmptyResult>
    {
        public void Initialise(Monitor<FolderRemoveEmptyParams, FolderRemoveEmptyResult> monitor)
        {
            monitor.SetMessageTemplate("Folder RemoveEmpty: <%Status%>");
        }

        public void Execute(Monitor<FolderRemoveEmptyParams, FolderRemoveEmptyResult> monitor)
        {
            using (VelriTro.Storage.Contract.Interface.Storage.IVelriTroStorage linkerStorage = monitor.Parameter.Exchange.LinkStorageOpen())
            {
                using (linkerStorage.EnterLargeLinkUpdate())
                {
                    // Only folders counted by this call appear in the message; anything the orphan
                    // cleanup removes is not counted.
                    int count = linkerStorage.RemoveEmptyFolders();
                    // Runs after empty-folder removal, within the same large update.
                    linkerStorage.CleanOrphanedFolders();

                    monitor.Result = new FolderRemoveEmptyResult { Message = $"{count} empty folders removed" };
                }
            }
        }

        public void Abandon()
        {

        }
    }
}
