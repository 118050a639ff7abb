/*
 * Clears the System-type activity log of the given links, then adds a fresh System entry recording
 * that the history was cleared. Both steps share one bulk-update scope. The result message reports
 * the number of links passed, and the result asks only the link view to refresh.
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
    class DeleteLinksLogParams
    {
        public AsyncExchangeUpdate Exchange { get; set; }
        /// <summary>
        /// The same list is used for clearing, for logging and for the count in the message.
        /// </summary>
        public List<LinkURL> PageIDs { get; set; }
    }

    public class DeleteLinksLogResult : IRefreshResult, IMessageResult
    {
        public string Message { get; set; }
        public DisplayElements Elements => DisplayElements.LinkView;
    }

    class DeleteLinksLogAction : IAsynAction<DeleteLinksLogParams, DeleteLinksLogResult>
    {
        public DeleteLinksLogAction()
        {
        }

        public void Initialise(Monitor<DeleteLinksLogParams, DeleteLinksLogResult> monitor)
        {
            monitor.SetMessageTemplate("Clear Link Log: <%Status%>");
        }

        public void Execute(Monitor<DeleteLinksLogParams, DeleteLinksLogResult> monitor)
        {
            using var storage = monitor.Parameter.Exchange.LinkStorageOpen();
            using var bulk = storage.EnterLargeLinkUpdate();
            // Only System is passed as a log type to clear, so entries of other types are not part
            // of this call.
            storage.LinkEditStorage.ClearLog(monitor.Parameter.PageIDs, new[] { LinkLogType.System });
            // This must come after the clear: in the reverse order, the new System entry would be
            // wiped along with the old ones.
            storage.LinkEditStorage.AddLog(monitor.Parameter.PageIDs, LinkLogType.System, "History cleared.");
            // The count comes from the input list, so it reads the same whether or not the links
            // had any log entries.
            monitor.Result = new DeleteLinksLogResult() {Message = $"Activity log removed from {monitor.Parameter.PageIDs.Count} links"};
        }

        public void Abandon()
        {
        }
    }
}
