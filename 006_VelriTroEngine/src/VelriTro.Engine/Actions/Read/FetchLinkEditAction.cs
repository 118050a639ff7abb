/*
 * Reads one link by URL for editing, optionally with its note, folder paths, tag names and
 * metadata, and its display image. It follows the same steps as FetchLinkAction. It differs in
 * returning tags as names, including the page note, and reading no log.
 */
using System.Collections.Generic;
using WelmeLio.Core.Architecture.AsyncWorker;
using WelmeLio.Core.Architecture.Interface;
using VelriTro.Engine.AsyncOperation.GUIOperation;
using System.Linq;
using VelriTro.Engine.Navigation;
using VelriTro.Storage.Contract.Interface.Common;
using VelriTro.Storage.Contract.Model.Storage;
using VelriTro.Storage.Contract.Structure;

namespace VelriTro.Engine.Actions.Read
{
    /// <summary>
    /// There is no constructor, so both flags default to false and only the link itself is read
    /// unless the caller sets them.
    /// </summary>
    internal class FetchLinkEditParams
    {
        public AsyncExchangeRead Exchange { get; set; }
        public LinkURL LinkUrl { get; set; }
        public bool IncludeExtras { get; set; }
        public bool IncludeImage { get; set; }
    }

    public class FetchLinkEditResult
    {
        public LinkEdit Link { get; set; }
        public PageNote PageNote { get; set; }
        public List<string> ListFolders { get; set; }
        public List<string> ListTags { get; set; }
        public List<OnlineMeta> Meta { get; set; }
        public OnlineImage Image { get; set; }
    }

    internal class FetchLinkEditAction : IAsynAction<FetchLinkEditParams, FetchLinkEditResult>
    {
        public void Initialise(Monitor<FetchLinkEditParams, FetchLinkEditResult> monitor)
        {
            monitor.SetMessageTemplate("Fetch Link: <%Status%>");
        }

        public void Execute(Monitor<FetchLinkEditParams, FetchLinkEditResult> monitor)
        {
            using (var linkerStorage = monitor.Parameter.Exchange.LinkStorageOpen())
            {
                var linkEdit = linkerStorage.LinkEditStorage.OpenLink(monitor.Parameter.LinkUrl);
                // Every optional part starts as null, which is what the caller sees for a missing
                // link or a flag left unset.
                monitor.Result = new FetchLinkEditResult() { Link = linkEdit, PageNote = null, ListFolders = null, ListTags = null, Meta = null, Image = null };

                if (linkEdit != null)
                {
                    if (monitor.Parameter.IncludeExtras)
                    {
                        var contextLocation = new ContextLocation(linkerStorage);

                        monitor.Result.PageNote = linkerStorage.LinkEditStorage.FetchNote(linkEdit);
                        // Folder IDs become path strings through ContextLocation.
                        monitor.Result.ListFolders = contextLocation.FolderLinkStorage.FetchFolderIDs(linkEdit.Page.ID).Select(id => contextLocation.GetFolderPath(id)).ToList();
                        // Tag IDs are resolved one at a time through ContextLocation, and only
                        // each tag's Name is kept. The list therefore holds display names rather
                        // than Tag objects.
                        monitor.Result.ListTags = contextLocation.TagLinkStorage.FetchTagIDs(linkEdit.Page.ID).Select(id => contextLocation.GetTag(id).Name).ToList();
                        monitor.Result.Meta = linkerStorage.LinkEditStorage.FetchMeta(linkEdit);
                    }

                    if (monitor.Parameter.IncludeImage)
                    {
                        monitor.Result.Image = linkerStorage.PageImageStorage.FetchDisplayImage(linkEdit);
                    }
                }
            }
        }

        public void Abandon()
        {

        }
    }
}
