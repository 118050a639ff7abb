/*
 * Reads folders as a background action. It returns all folders when there is no change marker, or
 * only the changes since the marker otherwise. A delta fetch can also return the complete set of
 * current folder IDs, and the result carries a copy of the monitor together with the kind of
 * change.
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
    /// Input for the folder fetch. A null or empty ChangeMonitor asks for everything.
    /// </summary>
    internal class FetchDeltaFoldersParams
    {
        public AsyncExchangeRead Exchange { get; set; }

        public DeltaMonitor ChangeMonitor { get; set; }
        /// <summary>
        /// Only read on the delta path.
        /// </summary>
        public bool SyncItems { get; set; }
    }

    /// <summary>
    /// FoldersSync stays null unless a delta fetch asked for sync IDs.
    /// </summary>
    public class FetchDeltaFoldersResult
    {
        public List<FolderView> FoldersUpdate { get; set; }

        public HashSet<Guid> FoldersDelete { get; set; }
        public HashSet<Guid> FoldersSync { get; set; }

        public DeltaRecord ChangeMonitor { get; set; }

        public DeltaChange Change { get; set; }
    }

    internal class FetchDeltaFoldersAction : IAsynAction<FetchDeltaFoldersParams, FetchDeltaFoldersResult>
    {
        public void Initialise(Monitor<FetchDeltaFoldersParams, FetchDeltaFoldersResult> monitor)
        {
            monitor.SetMessageTemplate("Check Folders: <%Status%>");
        }

        public void Execute(Monitor<FetchDeltaFoldersParams, FetchDeltaFoldersResult> monitor)
        {
            using (var linkerStorage = monitor.Parameter.Exchange.LinkStorageOpen())
            using (linkerStorage.EnterLargeLinkUpdate())
            {
                List<FolderView> listFolders = null;

                HashSet<Guid> foldersSync = null;

                // Every path below overwrites this with All or Delta, so None is never returned.
                DeltaChange change = DeltaChange.None;

                // No earlier marker, so the full folder list is fetched and marked All.
                if (monitor.Parameter.ChangeMonitor.IsNullOrEmpty())
                {
                  

                    RetryHelper.Execute(() =>
                    {
                        listFolders = linkerStorage.FolderFetch
                            .FetchAll(monitor.Parameter.ChangeMonitor).ToList();
                    });

                    change = DeltaChange.All;
                }
                else
                {
                    

                    // Same FetchAll call as the full branch. The monitor passed in determines what
                    // is returned.
                    RetryHelper.Execute(() =>
                    {
                        listFolders = linkerStorage.FolderFetch
                            .FetchAll(monitor.Parameter.ChangeMonitor).ToList();
                    });

                    // FetchAllIDs runs outside RetryHelper and returns every current folder ID,
                    // next to the changed folders in FoldersUpdate.
                    if (monitor.Parameter.SyncItems)
                    {
                        foldersSync = new HashSet<Guid>(linkerStorage.FolderFetch.FetchAllIDs());
                    }

                    change = DeltaChange.Delta;
                }
            

                {
                    // FoldersDelete is not set here, so it stays null in the result.
                    monitor.Result = new FetchDeltaFoldersResult()
                    {
                        FoldersUpdate = listFolders,
                        FoldersSync = foldersSync,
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
