/*
 * Saves one edited folder record to link storage inside a large update and reports success, which
 * triggers a refresh of the folder display.
 */
using WelmeLio.Core.Architecture.AsyncWorker;
using WelmeLio.Core.Architecture.Interface;
using VelriTro.Engine.AsyncOperation.GUIOperation;
using VelriTro.Engine.Constant;
using VelriTro.Engine.Interfaces;
using VelriTro.Storage.Contract.Interface.Storage.Relation;
using VelriTro.Storage.Contract.Model.Storage;

namespace VelriTro.Engine.Actions.Update.Folder
{
    class FolderUpdateParams
    {
        public AsyncExchangeUpdate Exchange { get; set; }
        /// <summary>
        /// Written to storage as given, so the caller must supply the complete edited folder.
        /// </summary>
        public VelriTro.Storage.Contract.Model.Storage.Folder Folder { get; set; }
    }

    public class FolderUpdateResult : IRefreshResult
    {
        public bool Updated { get; set; }
        public DisplayElements Elements
        {
            get
            {
                return (DisplayElements.Folders);
            }
        }
    }

    class FolderUpdateAction : IAsynAction<FolderUpdateParams, FolderUpdateResult>
    {
        public void Initialise(Monitor<FolderUpdateParams, FolderUpdateResult> monitor)
        {
            monitor.SetMessageTemplate("Folder Update: <%Status%>");
        }

        public void Execute(Monitor<FolderUpdateParams, FolderUpdateResult> monitor)
        {
            using (VelriTro.Storage.Contract.Interface.Storage.IVelriTroStorage linkerStorage = monitor.Parameter.Exchange.LinkStorageOpen())
            {
                using (linkerStorage.EnterLargeLinkUpdate())
                {
                    linkerStorage.FolderStorage.UpdateItem(monitor.Parameter.Folder);
                    // Updated is set only after UpdateItem returns; if that call throws, the
                    // exception propagates and no result is set.
                    monitor.Result = new FolderUpdateResult { Updated = true };
                }
            }
        }

        public void Abandon()
        {

        }
    }
}
