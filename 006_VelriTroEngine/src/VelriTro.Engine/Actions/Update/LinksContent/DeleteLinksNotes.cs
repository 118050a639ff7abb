/*
 * Deletes the notes attached to the given links and logs a System entry on those links. Both steps
 * run inside one bulk-update scope. The result message counts the links passed in, and the result
 * asks both the link list and the notes view to refresh.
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
    class DeleteLinksNotesParams
    {
        public AsyncExchangeUpdate Exchange { get; set; }
        /// <summary>
        /// The note storage deletes by these link values, and the log and message use the same
        /// list.
        /// </summary>
        public List<LinkURL> PageIDs { get; set; }
    }

    public class DeleteLinksNotesResult : IRefreshResult, IMessageResult
    {
        public string Message { get; set; }
        /// <summary>
        /// The link list is refreshed along with the notes pane, since removing notes changes what
        /// the list shows for each affected link.
        /// </summary>
        public DisplayElements Elements => DisplayElements.LinkList | DisplayElements.LinkNotes;
    }

    class DeleteLinksNotesAction : IAsynAction<DeleteLinksNotesParams, DeleteLinksNotesResult>
    {
        public DeleteLinksNotesAction()
        {
        }

        public void Initialise(Monitor<DeleteLinksNotesParams, DeleteLinksNotesResult> monitor)
        {
            monitor.SetMessageTemplate("Delete Link Notes: <%Status%>");
        }

        public void Execute(Monitor<DeleteLinksNotesParams, DeleteLinksNotesResult> monitor)
        {
            using var storage = monitor.Parameter.Exchange.LinkStorageOpen();
            using var bulk = storage.EnterLargeLinkUpdate();
            // Notes are deleted through the note storage, while the log goes through the edit
            // storage; both share the storage opened above.
            storage.LinkListNoteStorage.DeleteItems(monitor.Parameter.PageIDs);
            // The log entry is written only once the delete call returns without throwing.
            storage.LinkEditStorage.AddLog(monitor.Parameter.PageIDs, LinkLogType.System, "Notes deleted.");
            // An empty list gives "Notes removed from 0 links", and nothing is deleted or logged
            // for any link.
            monitor.Result = new DeleteLinksNotesResult() {Message = $"Notes removed from {monitor.Parameter.PageIDs.Count} links"};
        }

        public void Abandon()
        {
        }
    }
}
