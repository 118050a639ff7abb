/*
 * Removes every tag from the given links and logs a System entry on each link. Both calls run
 * inside one bulk-update scope. The result message counts the links passed, and the result asks
 * the tag list, the link list and the link tag view to refresh.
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
    class DeleteLinksTagsParams
    {
        public AsyncExchangeUpdate Exchange { get; set; }
        /// <summary>
        /// The same list drives the tag clearing, the log entry and the count in the message.
        /// </summary>
        public List<LinkURL> PageIDs { get; set; }
    }

    public class DeleteLinksTagsResult : IRefreshResult, IMessageResult
    {
        public string Message { get; set; }
        /// <summary>
        /// The tag list is redrawn as well as the link views, since clearing tags from links
        /// affects that view too.
        /// </summary>
        public DisplayElements Elements => DisplayElements.Tags | DisplayElements.LinkList | DisplayElements.LinkTags;
    }

    class DeleteLinksTagsAction : IAsynAction<DeleteLinksTagsParams, DeleteLinksTagsResult>
    {
        public DeleteLinksTagsAction()
        {
        }

        public void Initialise(Monitor<DeleteLinksTagsParams, DeleteLinksTagsResult> monitor)
        {
            monitor.SetMessageTemplate("Delete Link Tags: <%Status%>");
        }

        public void Execute(Monitor<DeleteLinksTagsParams, DeleteLinksTagsResult> monitor)
        {
            using var storage = monitor.Parameter.Exchange.LinkStorageOpen();
            using var bulk = storage.EnterLargeLinkUpdate();
            // ClearTags takes no tag argument, so all tags are stripped from each listed link,
            // unlike ClearTag in the tag update action, which removes one tag.
            storage.LinkListTagStorage.ClearTags(monitor.Parameter.PageIDs);
            storage.LinkEditStorage.AddLog(monitor.Parameter.PageIDs, LinkLogType.System, "Tags cleared.");
            // The message count is taken from the input list, not from how many links actually
            // carried tags.
            monitor.Result = new DeleteLinksTagsResult() {Message = $"Tags from {monitor.Parameter.PageIDs.Count} links"};
        }

        public void Abandon()
        {
        }
    }
}
