/*
 * Runs a filer over a set of stored links and reports which ones it filed, plus whether folders or
 * tags were touched. Execute opens link storage in a large-update scope and defaults to every
 * stored URL when no list is given. Each link goes through the filer with a shared
 * ContextLocation, which gathers the folders and tags the filer used. Those folders and tags, and
 * every filed link, are then marked modified and logged. The result's display flags grow to
 * include folders or tags only when some were used.
 */
using WelmeLio.Core.Architecture.AsyncWorker;
using WelmeLio.Core.Architecture.Interface;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using VelriTro.Engine.AsyncOperation.GUIOperation;
using VelriTro.Engine.Constant;
using VelriTro.Engine.Function.AutoFile;
using VelriTro.Engine.Function.LocationActiveStore;
using VelriTro.Engine.Function.LocationActiveStore.Model;
using VelriTro.Engine.Interfaces;
using VelriTro.Engine.Mapper;
using VelriTro.Engine.Navigation;
using VelriTro.Storage.Contract.Constant;
using VelriTro.Storage.Contract.Interface.Common;
using VelriTro.Storage.Contract.Interface.Storage.ListView;
using VelriTro.Storage.Contract.Model.Storage;
using VelriTro.Storage.Contract.Structure;
using VelriTro.Storage.Persistence.Helper;

namespace VelriTro.Engine.Actions.Update.Automated
{
    /// <summary>
    /// Input: the storage exchange, the filer to apply, an optional link list (null means all
    /// links), and whether a user started the run, which decides if a message is produced.
    /// </summary>
    internal class AutoFileLinksParams
    {
        public AsyncExchangeUpdate Exchange { get; set; }
        public FilerExecutor FilerExecutor { get; set; }
        public List<LinkURL> Links { get; set; }
        public bool ManualStart { get; set; }
    }

    /// <summary>
    /// Unlike the fixed-flag results, Elements is settable here so Execute can add Folders or Tags.
    /// The explicit interface member returns the same value.
    /// </summary>
    public class AutoFileLinksResult : IRefreshResult, IRefreshResultLink, IMessageResult
    {
        public string Message { get; set; }
        public DisplayElements Elements { get; set; }
        public ILinkID[] LinkUrls { get; set; }

        DisplayElements IRefreshResultLink.Elements
        {
            get
            {
                return Elements;
            }
        }
    }

    internal class AutoFileLinksAction : IAsynAction<AutoFileLinksParams, AutoFileLinksResult>
    {
        #region Action Members

        public void Initialise(Monitor<AutoFileLinksParams, AutoFileLinksResult> monitor)
        {
            monitor.SetMessageTemplate("Auto File Links: <%Status%>");
        }

        public void Execute(Monitor<AutoFileLinksParams, AutoFileLinksResult> monitor)
        {
            var filedLinks = new List<LinkURL>();
            var elements = DisplayElements.LinkList | DisplayElements.LinkView;
            var links = monitor.Parameter.Links;

            // An empty result is set first, so a missing filer still ends with a result: no links
            // and default flags.
            monitor.Result = new AutoFileLinksResult();
            var filer = monitor.Parameter.FilerExecutor;
            if (filer == null)
            {
                return;
            }

            using (var linkerStorage = monitor.Parameter.Exchange.LinkStorageOpen())
            using (linkerStorage.EnterLargeLinkUpdate())
            {
                // By default, refers to all links.
                if (links == null)
                {
                    // A read-only view fetch supplies every stored URL when no list was passed.
                    links = linkerStorage.CreateLinkViewFetchOpen(Storage.Contract.Interface.Storage.OpenType.ReadOnly, null).FetchAllURLs().ToList();
                }

                // One context is shared across every link, so folders and tags used by any link
                // are counted together.
                var locationContext = new ContextLocation(linkerStorage);
                foreach (var link in links)
                {
                    var linkEdit = linkerStorage.LinkEditStorage.OpenLink(link.FullPath);
                    // A link counts as filed only if it still exists and ProcessLink returns true.
                    // Links missing from storage are skipped silently.
                    if (linkEdit != null && filer.ProcessLink(locationContext, linkEdit))
                    {
                        filedLinks.Add(link);
                    }
                }

                // Null entries in the used collections are filtered out before the modified
                // timestamps are updated. Example: start with LinkList|LinkView, and one used
                // folder plus no tags ends as LinkList|LinkView|Folders.
                if (locationContext.UsedFolderCount > 0)
                {
                    linkerStorage.FolderStorage.UpdateFoldersModified(locationContext.FoldersUsed.Where(folder => folder != null));
                    elements |= DisplayElements.Folders;
                }
                if (locationContext.UsedTagCount > 0)
                {
                    linkerStorage.TagStorage.UpdateTagsModified(locationContext.TagsUsed.Where(tag => tag != null));
                    elements |= DisplayElements.Tags;
                }

                // These calls run even when nothing was filed, in which case both receive an empty
                // list.
                linkerStorage.LinkEditStorage.UpdateLinksModified(filedLinks);
                linkerStorage.LinkEditStorage.AddLog(filedLinks, Storage.Contract.Constant.LinkLogType.Update, "Auto filed.");
            }

            // The message appears only for manual starts. For example, 3 filed out of 10 reads
            // "Auto Filing: 3 links of 10 processed".
            monitor.Result = new AutoFileLinksResult()
            {
                Elements = elements,
                LinkUrls = filedLinks.ToArray(),
                Message = monitor.Parameter.ManualStart ? $"Auto Filing: {filedLinks?.Count} links of {links?.Count} processed" : null,
            };
        }

        public void Abandon()
        {

        }
        #endregion Action Members
    }
}
