/*
 * Clears the stored page information (meta) of the given links and logs a System entry on each of
 * them. Both calls run inside one bulk-update scope on the link storage. The result message
 * reports how many links were passed, and the result asks the link view to refresh.
 */
using System.Collections.Generic;
using VelriTro.Engine.AsyncOperation.GUIOperation;
using WelmeLio.Core.Architecture.AsyncWorker;
using WelmeLio.Core.Architecture.Interface;
using VelriTro.Engine.Constant;
using VelriTro.Engine.Interfaces;
using VelriTro.Storage.Contract.Constant;
using VelriTro.Storage.Contract.Structure;

namespace VelriTro.Engine.Actions.Update.LinksContent
{
    class DeleteLinksMetaParams
    {
        public AsyncExchangeUpdate Exchange { get; set; }
        /// <summary>
        /// Every link in this list is cleared and logged, and the list's Count goes into the
        /// message.
        /// </summary>
        public List<LinkURL> PageIDs { get; set; }
    }

    public class DeleteLinksMetaResult : IRefreshResult, IMessageResult
    {
        public string Message { get; set; }
        /// <summary>
        /// Only the link view is redrawn, because the link list and tag views do not change here.
        /// </summary>
        public DisplayElements Elements => DisplayElements.LinkView;
    }

    class DeleteLinksMetaAction : IAsynAction<DeleteLinksMetaParams, DeleteLinksMetaResult>
    {
        public DeleteLinksMetaAction()
        {
        }

        public void Initialise(Monitor<DeleteLinksMetaParams, DeleteLinksMetaResult> monitor)
        {
            monitor.SetMessageTemplate("Clear Link Meta: <%Status%>");
        }

        public void Execute(Monitor<DeleteLinksMetaParams, DeleteLinksMetaResult> monitor)
        {
            using var storage = monitor.Parameter.Exchange.LinkStorageOpen();
            using var bulk = storage.EnterLargeLinkUpdate();
            // Meta is cleared before the log entry is added, so the log always follows a completed
            // clear within the same bulk scope.
            storage.LinkEditStorage.ClearMeta(monitor.Parameter.PageIDs);
            storage.LinkEditStorage.AddLog(monitor.Parameter.PageIDs, LinkLogType.System, "Page information cleared.");
            // Three links give "Page information removed from 3 links", whatever meta they held
            // before.
            monitor.Result = new DeleteLinksMetaResult() {Message = $"Page information removed from {monitor.Parameter.PageIDs.Count} links"};
        }

        public void Abandon()
        {
        }
    }
}
