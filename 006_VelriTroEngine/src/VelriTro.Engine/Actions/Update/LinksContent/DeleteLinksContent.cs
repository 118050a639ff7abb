/*
 * Deletes the stored reading-view content for a given set of links, then writes a System log entry
 * on those same links. Both steps run inside one bulk-update scope on the link storage. The result
 * message reports how many IDs were passed in, and the result asks the link list and the content
 * view to refresh.
 */
using System.Collections.Generic;
using VelriTro.Engine.AsyncOperation.GUIOperation;
using WelmeLio.Core.Architecture.AsyncWorker;
using WelmeLio.Core.Architecture.Interface;
using VelriTro.Engine.Constant;
using VelriTro.Engine.Interfaces;
using VelriTro.Storage.Contract.Constant;
using VelriTro.Storage.Contract.Interface.Common;
using VelriTro.Storage.Contract.Structure;

namespace VelriTro.Engine.Actions.Update.LinksContent
{
    class DeleteLinksContentParams
    {
        public AsyncExchangeUpdate Exchange { get; set; }
        /// <summary>
        /// These IDs drive both the content deletion and the log entry, and their Count also goes
        /// into the result message.
        /// </summary>
        public List<ILinkIDEquate> PageIDs { get; set; }
    }

    public class DeleteLinksContentResult : IRefreshResult, IMessageResult
    {
        public string Message { get; set; }
        /// <summary>
        /// The flags are combined with bitwise OR, so both the link list and the content pane are
        /// redrawn.
        /// </summary>
        public DisplayElements Elements => DisplayElements.LinkList | DisplayElements.LinkContent;
    }

    class DeleteLinksContentAction : IAsynAction<DeleteLinksContentParams, DeleteLinksContentResult>
    {
        public DeleteLinksContentAction()
        {
        }

        public void Initialise(Monitor<DeleteLinksContentParams, DeleteLinksContentResult> monitor)
        {
            monitor.SetMessageTemplate("Delete Link Content: <%Status%>");
        }

        public void Execute(Monitor<DeleteLinksContentParams, DeleteLinksContentResult> monitor)
        {
            using var storage = monitor.Parameter.Exchange.LinkStorageOpen();
            using var bulk = storage.EnterLargeLinkUpdate();
            // Content is removed only for the given IDs; other links keep theirs.
            storage.LinkListContentStorage.DeleteItems(monitor.Parameter.PageIDs);
            // The log entry is written after the delete, so it records an operation that has
            // already happened.
            storage.LinkEditStorage.AddLog(monitor.Parameter.PageIDs, LinkLogType.System, "Content deleted.");
            // The count is the number of IDs passed in, not the number of links that actually had
            // content: five IDs give "from 5 links" even if only two had any.
            monitor.Result = new DeleteLinksContentResult() {Message = $"Reading view pages removed from {monitor.Parameter.PageIDs.Count} links"};
        }

        public void Abandon()
        {
        }
    }
}
