/*
 * Reads the notes of several links and returns them in the order of the requested IDs. Storage
 * supplies the notes, and a comparer built from each ID's position in PageIDs sorts them back into
 * request order.
 */
using WelmeLio.Core.Architecture.AsyncWorker;
using WelmeLio.Core.Architecture.Interface;
using System.Collections.Generic;
using WelmeLio.Core.Collections.IDCollection;
using VelriTro.Engine.AsyncOperation.GUIOperation;
using VelriTro.Storage.Contract.Interface.Common;
using VelriTro.Storage.Contract.Model.Composite;
using VelriTro.Storage.Contract.Structure;

namespace VelriTro.Engine.Actions.Read
{
    internal class FetchNotesParams
    {
        public AsyncExchangeRead Exchange { get; set; }
        /// <summary>
        /// This list decides both which notes are read and the order they are returned in.
        /// </summary>
        public List<LinkURL> PageIDs { get; set; }
    }

    public class FetchNotesResult
    {
        public List<LinkNote> Notes { get; set; }
    }

    internal class FetchNotesAction : IAsynAction<FetchNotesParams, FetchNotesResult>
    {
        public void Initialise(Monitor<FetchNotesParams, FetchNotesResult> monitor)
        {
            monitor.SetMessageTemplate("Fetch Link Notes: <%Status%>");
        }

        public void Execute(Monitor<FetchNotesParams, FetchNotesResult> monitor)
        {
            using (var linkerStorage = monitor.Parameter.Exchange.LinkStorageOpen())
            {
                // The index maps each requested ID to its place in PageIDs. Sorting by it sets the
                // order whatever order FetchItems returns.
                var orderIndex = new ItemOrderIndex<ILinkIDEquate>(monitor.Parameter.PageIDs);
                var listNotes = new List<LinkNote>(linkerStorage.LinkListNoteStorage.FetchItems(monitor.Parameter.PageIDs));
                listNotes.Sort(new ItemOrderIndexComparer<ILinkIDEquate>(orderIndex));
                monitor.Result = new FetchNotesResult() { Notes = listNotes };
            }
        }

        public void Abandon()
        {

        }
    }
}
