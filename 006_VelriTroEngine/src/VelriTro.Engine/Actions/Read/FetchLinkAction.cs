/*
 * Reads one link by URL, with optional extras: the paths of its folders, its tags, its metadata
 * and log, and its display icon. Execute opens the link first and fills only the parts the flags
 * ask for.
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
    internal class FetchLinkParams
    {
        public AsyncExchangeRead Exchange { get; set; }
        public LinkURL LinkUrl { get; set; }
        public bool IncludeExtras { get; set; }
        public bool IncludeIcon { get; set; }

        /// <summary>
        /// Extras are included by default and the icon is not. A caller that sets neither flag gets
        /// folders, tags, meta and log, but no icon.
        /// </summary>
        internal FetchLinkParams()
        {
            IncludeExtras = true;
            IncludeIcon = false;
        }
    }

    public class FetchLinkResult
    {
        public LinkEdit Link { get; set; }
        public List<string> ListFolders { get; set; }
        public List<Tag> ListTags { get; set; }
        public List<OnlineMeta> Meta { get; set; }
        public List<PageLog> Log { get; set; }
        public OnlineImage Icon { get; set; }
    }

    internal class FetchLinkAction : IAsynAction<FetchLinkParams, FetchLinkResult>
    {
        public void Initialise(Monitor<FetchLinkParams, FetchLinkResult> monitor)
        {
            monitor.SetMessageTemplate("Fetch Link: <%Status%>");
        }

        public void Execute(Monitor<FetchLinkParams, FetchLinkResult> monitor)
        {
            using (var linkerStorage = monitor.Parameter.Exchange.LinkStorageOpen())
            {
                var linkEdit = linkerStorage.LinkEditStorage.OpenLink(monitor.Parameter.LinkUrl);
                // The result is set with every extra null before anything else is read. A caller
                // therefore gets Link null when no link matches the URL, and null for each part a
                // flag left out.
                monitor.Result = new FetchLinkResult() { Link = linkEdit, ListFolders = null, ListTags = null, Meta = null, Log = null, Icon = null };

                if (linkEdit != null)
                {
                    if (monitor.Parameter.IncludeExtras)
                    {
                        var contextLocation = new ContextLocation(linkerStorage);

                        // Folders are stored by ID. Each ID is turned into a readable path through
                        // a ContextLocation built over the same open storage.
                        monitor.Result.ListFolders = contextLocation.FolderLinkStorage.FetchFolderIDs(linkEdit.Page.ID).Select(id => contextLocation.GetFolderPath(id)).ToList();
                        monitor.Result.ListTags = contextLocation.TagLinkStorage.FetchTags(linkEdit.Page.ID).ToList();
                        monitor.Result.Meta = linkerStorage.LinkEditStorage.FetchMeta(linkEdit);
                        // Unlike meta, the log is looked up by the requested URL rather than by
                        // the opened link.
                        monitor.Result.Log = linkerStorage.LinkEditStorage.FetchLog(monitor.Parameter.LinkUrl);
                    }

                    if (monitor.Parameter.IncludeIcon)
                    {
                        monitor.Result.Icon = linkerStorage.PageImageStorage.FetchDisplayImage(linkEdit);
                    }
                }
            }
        }

        public void Abandon()
        {

        }
    }
}
