/*
 * Wipes selected kinds of stored online data across the whole link store, inside one bulk-update
 * scope. The parameter flags are independent: offline page content, page meta, icons, images and
 * logs are each cleared only when their own flag is set. The result message is the same fixed text
 * whichever flags were set, even when none were.
 */
using VelriTro.Engine.AsyncOperation.GUIOperation;
using WelmeLio.Core.Architecture.AsyncWorker;
using WelmeLio.Core.Architecture.Interface;
using VelriTro.Storage.Contract.Constant;

namespace VelriTro.Engine.Actions.Update.LinksContent
{
    class CleanupDataAction : IAsynAction<CleanupDataParams, CleanupDataResult>
    {
        public CleanupDataAction()
        {
        }

        public void Initialise(Monitor<CleanupDataParams, CleanupDataResult> monitor)
        {
            monitor.SetMessageTemplate("Delete Link Content: <%Status%>");
        }

        public void Execute(Monitor<CleanupDataParams, CleanupDataResult> monitor)
        {
            using var storage = monitor.Parameter.Exchange.LinkStorageOpen();
            // The bulk scope and the storage are both disposed when Execute returns, with the bulk
            // scope disposed first.
            using var bulk = storage.EnterLargeLinkUpdate();
            if (monitor.Parameter.PageOffline)
            {
                storage.LinkEditStorage.DeleteAllContent();
            }

            if (monitor.Parameter.PageMeta)
            {
                storage.LinkEditStorage.DeleteAllMeta();
            }

            if (monitor.Parameter.PageIcons)
            {
                // Icons and images share one image store, and the type argument limits each clear
                // to one of them, so either can be kept while the other is cleared.
                storage.OnlineImageStorage.ClearAllImages(OnlineImageType.Icon);
            }

            if (monitor.Parameter.PageImages)
            {
                storage.OnlineImageStorage.ClearAllImages(OnlineImageType.Image);
            }

            if (monitor.Parameter.History)
            {
                // This clears logs store-wide, without the per-link, System-only filter that the
                // log deletion action uses.
                storage.LinkEditStorage.ClearAllLogs();
            }

            // The result carries a message but no refresh elements, unlike the per-link delete
            // actions.
            monitor.Result = new CleanupDataResult() {Message = "Online data cleaned up"};
        }

        public void Abandon()
        {
        }
    }
}
