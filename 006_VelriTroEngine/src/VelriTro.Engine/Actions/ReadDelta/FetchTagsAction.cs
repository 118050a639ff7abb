/*
 * Reads tags as a background action. It returns the full list when no change marker is supplied,
 * or only the changed tags since the marker otherwise. When asked on a delta fetch, it also
 * returns every current tag ID. The result always includes a new DeltaRecord built from the
 * monitor and the kind of change.
 */
using WelmeLio.Core.Architecture.AsyncWorker;
using WelmeLio.Core.Architecture.Interface;
using WelmeLio.Core.Data.Model.Common;
using WelmeLio.Core.Data.Model.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;
using VelriTro.Engine.AsyncOperation.GUIOperation;
using VelriTro.Storage.Contract.Model.Composite;
using VelriTro.Storage.Persistence.Helper;

namespace VelriTro.Engine.Actions.ReadDelta
{
    /// <summary>
    /// Input for the tag fetch. An empty ChangeMonitor requests all tags, and SyncItems matters
    /// only for a delta fetch.
    /// </summary>
    internal class FetchDeltaTagsParams
    {
        public AsyncExchangeRead Exchange { get; set; }
        public DeltaMonitor ChangeMonitor { get; set; }
        public bool SyncItems { get; set; }
    }

    /// <summary>
    /// TagsSync is null after a full fetch or when sync IDs were not requested.
    /// </summary>
    public class FetchDeltaTagsResult
    {
        public List<TagView> TagsUpdate { get; set; }

        public HashSet<Guid> TagsSync { get; set; }

        public DeltaRecord ChangeMonitor { get; set; }

        public DeltaChange Change { get; set; }
    }

    internal class FetchDeltaTagsAction : IAsynAction<FetchDeltaTagsParams, FetchDeltaTagsResult>
    {
        public void Initialise(Monitor<FetchDeltaTagsParams, FetchDeltaTagsResult> monitor)
        {
            monitor.SetMessageTemplate("Check Tags: <%Status%>");
        }

        public void Execute(Monitor<FetchDeltaTagsParams, FetchDeltaTagsResult> monitor)
        {
            using (var linkerStorage = monitor.Parameter.Exchange.LinkStorageOpen())
            using (linkerStorage.EnterLargeLinkUpdate())
            {
                List<TagView> listTags = null;

                HashSet<Guid> tagsSync = null;

                // Each branch below replaces this value, so None never reaches the result.
                DeltaChange changeTag = DeltaChange.None;

                // A missing or empty marker means a first load, so all tags are fetched and marked
                // All.
                if (monitor.Parameter.ChangeMonitor.IsNullOrEmpty())
                {
                   

                    RetryHelper.Execute(() =>
                    {
                        listTags = linkerStorage.TagFetch
                           .FetchAll(monitor.Parameter.ChangeMonitor).ToList();
                    });
                   
                    changeTag = DeltaChange.All;
                }
                else
                {
                    

                    // Uses the same FetchAll call as the full branch. The monitor narrows the
                    // results to changes.
                    RetryHelper.Execute(() =>
                    {
                        
                        listTags = linkerStorage.TagFetch
                            .FetchAll(monitor.Parameter.ChangeMonitor).ToList();
                    });
              
                    // FetchAllIDs runs outside RetryHelper and returns every tag ID currently in
                    // storage, next to the changed tags.
                    if (monitor.Parameter.SyncItems)
                    {
                        tagsSync = new HashSet<Guid>(linkerStorage.TagFetch.FetchAllIDs());
                    }
              

                    changeTag = DeltaChange.Delta;
                }
    
                // The result is built inside the using block, so every fetched list is fully
                // materialised before storage is released.
                monitor.Result = new FetchDeltaTagsResult()
                {
                    TagsUpdate = listTags,
                    TagsSync = tagsSync,
                    ChangeMonitor = new DeltaRecord(monitor.Parameter.ChangeMonitor),
                    Change = changeTag
                    
                };
                
            }
        }

        public void Abandon()
        {
        }
    }
}
