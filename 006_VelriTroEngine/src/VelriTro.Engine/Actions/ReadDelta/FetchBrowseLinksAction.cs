/*
 * Fetches the top N links to browse for the current source selection, as a background action.
 * Execute opens link storage and chooses a view fetcher from the selection type, passing no
 * filter. It then reads up to LinkCount browse URLs inside RetryHelper.Execute. The result echoes
 * back the BrowserID and OpenMode it was given, so whoever handles the result knows where and how
 * to open the links.
 */
using WelmeLio.Core.Architecture.AsyncWorker;
using WelmeLio.Core.Architecture.Interface;
using System.Collections.Generic;
using System.Linq;
using VelriTro.Engine.AsyncOperation.GUIOperation;
using VelriTro.Engine.Function.LocationGroupStore.Model;
using VelriTro.Engine.Model;
using VelriTro.Engine.Navigation;
using VelriTro.Storage.Contract.Constant;
using VelriTro.Storage.Contract.Interface.Storage;
using VelriTro.Storage.Contract.Interface.Storage.ListView;
using VelriTro.Storage.Contract.Model.Parameter;
using VelriTro.Storage.Contract.Model.View;
using VelriTro.Storage.Persistence.Helper;

namespace VelriTro.Engine.Actions.ReadDelta
{
    /// <summary>
    /// Input for the browse fetch, which opens storage through Exchange.
    /// </summary>
    internal class FetchBrowseLinksParams
    {
        public AsyncExchangeRead Exchange { get; set; }
        public SourceSelection Selection { get; set; }
        /// <summary>
        /// Passed unchanged to FetchTopBrowseURLs as the number of links to return.
        /// </summary>
        public int LinkCount { get; set; }
        public string BrowserID { get; set; }
        public LinkOpenMode? OpenMode { get;  set; }
    }

    /// <summary>
    /// Links is never null: an empty list stands for "nothing to open".
    /// </summary>
    public class FetchBrowseLinksResult
    {
        public List<LinkBrowse> Links { get; set; }

        public string BrowserID { get; set; }
        public LinkOpenMode? OpenMode { get; set; }
    }

    internal class FetchBrowseLinksAction : IAsynAction<FetchBrowseLinksParams, FetchBrowseLinksResult>
    {
        public void Initialise(Monitor<FetchBrowseLinksParams, FetchBrowseLinksResult> monitor)
        {
            monitor.SetMessageTemplate("Check Links: <%Status%>");
        }

        public void Execute(Monitor<FetchBrowseLinksParams, FetchBrowseLinksResult> monitor)
        {
            using (var linkerStorage = monitor.Parameter.Exchange.LinkStorageOpen())
            using (linkerStorage.EnterLargeLinkUpdate())
            {
                ILinkViewFetch viewStorage = null;

                List<LinkBrowse> listLinks = null;

                // Every view here is created with a null filter, so the browse list ignores any
                // search or rating filter the user may have set.
                switch (monitor.Parameter.Selection.SourceType)
                {
                    case ViewType.Folder:
                        viewStorage = linkerStorage.CreateLinkViewFetchFolder(monitor.Parameter.Selection.Folder, null);
                        break;
                    case ViewType.Tags:
                        viewStorage = linkerStorage.CreateLinkViewFetchTags(monitor.Parameter.Selection.Tags, null);
                        break;
                    // A null group, or one that compiles to no locations, leaves viewStorage null.
                    // The fetch below then yields an empty list.
                    case ViewType.Group:

                        LocationGroupCompiled fetch = monitor.Parameter.Selection.Group?.Compile(linkerStorage);

                        if (fetch?.HasLocations() == true)
                        {
                            viewStorage = linkerStorage.CreateLinkViewFetchGroup(fetch, null);
                        }

                        break;
                    case ViewType.Construct:

                        viewStorage = linkerStorage.CreateLinkViewFetchConstruct(null);

                        break;
                    // Covers ViewType.Open and any other type. A null OpenType falls back to the
                    // enum's default value instead of skipping the fetch.
                    default:

                        viewStorage = linkerStorage.CreateLinkViewFetchOpen(monitor.Parameter.Selection.OpenType.GetValueOrDefault(), null);

                        break;
                }

                {
                    // The lambda assigns into the captured listLinks, so the value from the last
                    // run that completes is the one placed into the result.
                    RetryHelper.Execute(() =>
                    {
                        // With no view storage, the null-conditional chain gives an empty list,
                        // not null.
                        listLinks = viewStorage?.FetchTopBrowseURLs(monitor.Parameter.LinkCount).ToList() ?? new List<LinkBrowse>();
                    });

                    monitor.Result = new FetchBrowseLinksResult
                    {
                        Links = listLinks,
                        BrowserID = monitor.Parameter.BrowserID,
                        OpenMode = monitor.Parameter.OpenMode
                    };
                }
            }
        }

        public void Abandon()
        {
        }
    }
}
