/*
 * Reads the links shown for the current selection as a background action. It returns either a full
 * list or only the changes since a recorded change marker. The selection type picks a view
 * fetcher, and the optional user filter is turned into query parameters for it. An empty change
 * monitor triggers a full fetch marked All; otherwise the result is marked Delta and can also
 * carry every current link ID for syncing. When the view includes folders, each link's folder
 * names are replaced with full paths before the result is returned.
 */
using System.Collections.Generic;
using System.Linq;
using WelmeLio.Core.Architecture.AsyncWorker;
using WelmeLio.Core.Architecture.Interface;
using WelmeLio.Core.Data.Model.Common;
using WelmeLio.Core.Data.Model.Extensions;
using VelriTro.Engine.AsyncOperation.GUIOperation;
using VelriTro.Engine.Function.LocationGroupStore.Model;
using VelriTro.Engine.Model;
using VelriTro.Engine.Navigation;
using VelriTro.Storage.Contract.Constant;
using VelriTro.Storage.Contract.Interface.Storage.ListView;
using VelriTro.Storage.Contract.Model.Composite;
using VelriTro.Storage.Contract.Model.Parameter;
using VelriTro.Storage.Contract.Model.Storage;
using VelriTro.Storage.Persistence.Helper;

namespace VelriTro.Engine.Actions.ReadDelta
{
    /// <summary>
    /// Input for the delta link fetch. Selection decides which view is read, and Filter is
    /// optional.
    /// </summary>
    internal class FetchDeltaLinksParams
    {
        public AsyncExchangeRead Exchange { get; set; }

        public SourceSelection Selection { get; set; }

        public LocationGroup Group { get; set; }

        public SourceFilter Filter { get; set; }

        /// <summary>
        /// Null or empty means "no earlier fetch", which selects the full-fetch branch in Execute.
        /// </summary>
        public DeltaMonitor ChangeMonitor { get; set; }
        /// <summary>
        /// Only has an effect on a delta fetch; a full fetch never collects sync IDs.
        /// </summary>
        public bool SyncItems { get; set; }
    }

    /// <summary>
    /// LinksUpdate and LinkSync are null when no view could be built for the selection.
    /// </summary>
    public class FetchDeltaLinksResult
    {
        public List<LinkView> LinksUpdate { get; set; }

        public HashSet<long> LinkSync { get; set; }

        public DeltaRecord ChangeMonitor { get; set; }

        /// <summary>
        /// Stays NotSet when no view storage was created, so callers can tell "nothing fetched"
        /// apart from an empty delta.
        /// </summary>
        public DeltaChange Change { get; set; }
    }

    internal class FetchDeltaLinksAction : IAsynAction<FetchDeltaLinksParams, FetchDeltaLinksResult>
    {
        public void Initialise(Monitor<FetchDeltaLinksParams, FetchDeltaLinksResult> monitor)
        {
            monitor.SetMessageTemplate("Check Links: <%Status%>");
        }

        public void Execute(Monitor<FetchDeltaLinksParams, FetchDeltaLinksResult> monitor)
        {
            using (var linkerStorage = monitor.Parameter.Exchange.LinkStorageOpen())
            using (linkerStorage.EnterLargeLinkUpdate())
            {
                ILinkViewFetch viewStorage = null;

                List<LinkView> listLinks = null;

                HashSet<long> linksSync = null;

                // Stays null when there is no filter, and each view fetcher receives null to mean
                // unfiltered.
                ListFilterQP fetchParam = null;

                DeltaChange change = DeltaChange.NotSet;

                // Tags are passed as arrays of IDs only. The filter's InlcudeTags and ExcludeTags
                // must be non-null, or the Select calls throw.
                if (monitor.Parameter.Filter != null)
                {
                    fetchParam = new ListFilterQP
                    {
                        Search = monitor.Parameter.Filter.Search,
                        OnlineState = monitor.Parameter.Filter.OnlineState,
                        RatingMin = monitor.Parameter.Filter.RatingMin,
                        RatingMax = monitor.Parameter.Filter.RatingMax,
                        InlcudeTags = monitor.Parameter.Filter.InlcudeTags.Select(t => t.ID).ToArray(),
                        ExcludeTags = monitor.Parameter.Filter.ExcludeTags.Select(t => t.ID).ToArray(),
                    };
                }

                // Each case builds a view only when its selection data is present. A type without
                // a case, or a case with missing data, leaves viewStorage null.
                switch (monitor.Parameter.Selection.SourceType)
                {
                    case ViewType.Folder:

                        if (monitor.Parameter.Selection.Folder != null)
                        {
                            viewStorage = linkerStorage.CreateLinkViewFetchFolder(monitor.Parameter.Selection.Folder, fetchParam);
                        }
                        break;

                    case ViewType.Tags:

                        // An empty tag list counts as no selection, so no view is built rather
                        // than one that would match nothing.
                        if (monitor.Parameter.Selection.Tags != null && monitor.Parameter.Selection.Tags.Count > 0)
                        {
                            viewStorage = linkerStorage.CreateLinkViewFetchTags(monitor.Parameter.Selection.Tags, fetchParam);
                        }

                        break;

                    case ViewType.Group:

                        // Compile needs the open storage. A group with no locations is treated
                        // like a missing one.
                        LocationGroupCompiled fetch = monitor.Parameter.Selection.Group?.Compile(linkerStorage);

                        if (fetch?.HasLocations() == true)
                        {
                            viewStorage = linkerStorage.CreateLinkViewFetchGroup(fetch, fetchParam);
                        }

                        break;

                    case ViewType.Construct:

                        viewStorage = linkerStorage.CreateLinkViewFetchConstruct(fetchParam);

                        break;

                    case ViewType.Open:

                        if (monitor.Parameter.Selection.OpenType != null)
                        {
                            viewStorage = linkerStorage.CreateLinkViewFetchOpen(monitor.Parameter.Selection.OpenType.Value, fetchParam);
                        }

                        break;
                }

                if (viewStorage != null)
                {
                    // Both branches call FetchAll with the same monitor. They differ only in how
                    // the change is labelled and in whether sync IDs are collected.
                    if (monitor.Parameter.ChangeMonitor.IsNullOrEmpty())
                  {

                      RetryHelper.Execute(() =>
                      {
                              listLinks = viewStorage
                              .FetchAll(monitor.Parameter.ChangeMonitor).ToList();
                      });
                            change = DeltaChange.All;
                    }
                  else
                  {

                      RetryHelper.Execute(() =>
                      {
                              listLinks = viewStorage
                              .FetchAll(monitor.Parameter.ChangeMonitor).ToList();
                      });

                      // FetchAllIDs runs outside RetryHelper and gives every link ID currently in
                      // the view, next to the changed links in LinksUpdate.
                      if (monitor.Parameter.SyncItems)
                      {
                          linksSync = new HashSet<long>(viewStorage.FetchAllIDs());
                      }
                            change = DeltaChange.Delta;
                    }

                    // The folder view comes from the fetcher, so folder names are only rewritten
                    // for views that report that they include folders.
                    if (viewStorage.IncludeFolders)
                  {
                      // A single ContextFolder is created and shared across all entries, and only
                      // when there is at least one link to process.
                      if (listLinks?.Count > 0)
                      {
                          var folderStore = new ContextFolder(linkerStorage);

                          foreach (var entry in listLinks)
                          {
                              foreach (var folder in entry.Folders)
                              {
                                  // The Home folder keeps the name it came with; every other
                                  // folder's name becomes its full path from GetFolderPath.
                                  if (folder.ID != KnownFolder.Home)
                                  {
                                      folder.Name = folderStore.GetFolderPath(folder.ID);
                                  }
                              }
                          }
                      }
                  }
                }

                {
                    // The monitor is always copied into a new DeltaRecord, even when nothing was
                    // fetched. For example, a Tags selection with zero tags gives null
                    // LinksUpdate, null LinkSync and Change NotSet.
                    monitor.Result = new FetchDeltaLinksResult()
                    {
                        LinksUpdate = listLinks,
                        LinkSync = linksSync,
                        ChangeMonitor = new DeltaRecord(monitor.Parameter.ChangeMonitor),
                        Change = change
                    };
                }
            }
        }

        public void Abandon()
        {
        }
    }
}
