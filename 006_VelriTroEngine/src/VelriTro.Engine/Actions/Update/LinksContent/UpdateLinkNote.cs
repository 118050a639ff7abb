/*
 * Saves one edited link note and logs a System entry for that link. Both calls run inside one
 * bulk-update scope on the link storage. The result reports that the update happened and asks the
 * link list and the notes view to refresh; it carries no message.
 */
using VelriTro.Engine.AsyncOperation.GUIOperation;
using WelmeLio.Core.Architecture.AsyncWorker;
using WelmeLio.Core.Architecture.Interface;
using VelriTro.Engine.Constant;
using VelriTro.Engine.Interfaces;
using VelriTro.Storage.Contract.Constant;
using VelriTro.Storage.Contract.Model.Composite;

namespace VelriTro.Engine.Actions.Update.LinksContent
{
    class UpdateLinkNoteParams
    {
        public AsyncExchangeUpdate Exchange { get; set; }
        /// <summary>
        /// The note is both the value saved and the link identity passed to AddLog.
        /// </summary>
        public LinkNote LinkNote { get; set; }
    }

    public class UpdateLinkNoteResult : IRefreshResult
    {
        /// <summary>
        /// Set only on the success path, so it is true whenever a result is produced.
        /// </summary>
        public bool Updated { get; set; }

        /// <summary>
        /// The link list is refreshed with the notes pane so the list reflects the edited note.
        /// </summary>
        public DisplayElements Elements => DisplayElements.LinkList | DisplayElements.LinkNotes;
    }

    class UpdateLinkNoteAction : IAsynAction<UpdateLinkNoteParams, UpdateLinkNoteResult>
    {
        public UpdateLinkNoteAction()
        {
        }

        public void Initialise(Monitor<UpdateLinkNoteParams, UpdateLinkNoteResult> monitor)
        {
            monitor.SetMessageTemplate("Note Update: <%Status%>");
        }

        public void Execute(Monitor<UpdateLinkNoteParams, UpdateLinkNoteResult> monitor)
        {
            using var storage = monitor.Parameter.Exchange.LinkStorageOpen();
            using var bulk = storage.EnterLargeLinkUpdate();
            // The note is saved first, and the log entry is added only once the update call
            // returns without throwing.
            storage.LinkEditStorage.UpdateNote(monitor.Parameter.LinkNote);
            storage.LinkEditStorage.AddLog(monitor.Parameter.LinkNote, LinkLogType.System, "Note updated.");
            // An exception from either storage call leaves Execute before this line, so no result
            // is assigned.
            monitor.Result = new UpdateLinkNoteResult() {Updated = true};
        }

        public void Abandon()
        {
        }
    }
}
