/*
 * Manages the links between pages and folders stored in the FolderPage table: counting, listing
 * and syncing a page's folders and moving pages from one folder to another. Each public method
 * opens its own update scope on the shared connection. Read methods are lazy iterators, so the
 * query runs and the scope stays open only while the caller enumerates. The write methods first
 * read the current links, and UpdateFolders and RemoveFolders fully materialize them before any
 * insert or delete is made. Writes go through a FolderPageEntity operator. Reads that return whole
 * folders use the FolderEntity operator built in the constructor.
 */
using WelmeLio.Core.Data.Persistance.CRM.Interface;
using System;
using System.Collections.Generic;
using System.Linq;
using VelriTro.Storage.Contract.Constant;
using VelriTro.Storage.Contract.Interface.Storage.Location;
using VelriTro.Storage.Contract.Model.Storage;
using VelriTro.Storage.Persistence.Model.Lifetime;
using VelriTro.Storage.Persistence.Model.Table;
using VelriTro.Storage.Persistence.Mapper;
 using WelmeLio.Core.Data.Persistance.CRM.Macro;
using WelmeLio.Core.Data.Persistance.CRM.Helper;

namespace VelriTro.Storage.Persistence.Storage.Location
{
    public class FolderLinkStorage : IFolderLinkStorage
    {
        private readonly IScopeConnection _scopeConnection;

        private readonly ICRUDOperator<FolderEntity> _crudOperator;

        internal FolderLinkStorage(IScopeConnection scopeConnection)
        {
            _scopeConnection            = scopeConnection;
            // The operator is taken from a shared cache for this connection, so its generated
            // SELECT over the Folder table can be reused by FetchFolders.
            _crudOperator               = CRUDOperatorCache.Operator<FolderEntity>(_scopeConnection);
        }

        public int FetchFolderItemCount(Guid guidFolderID)
        {
            string qry = @"SELECT COUNT(FolderPage.PageID) FROM FolderPage WHERE FolderPage.FolderID = @folderID";

            using (var scopeInstance = _scopeConnection.EnterUpdate())
            {
                return scopeInstance.ExecuteScalar<int>(qry, new { folderID = guidFolderID });
            }
        }

        public IEnumerable<Guid> FetchFolderIDs(long lngPageID)
        {
            // The LEFT JOIN keeps links whose folder row is missing, and the WHERE then drops them
            // unless the ID is KnownFolder.Home. A page in Home and in a deleted folder X returns
            // only Home.
            string qry = String.Concat
            (@"SELECT FolderPage.FolderID FROM FolderPage LEFT JOIN Folder ON (FolderPage.FolderID = Folder.ID) WHERE FolderPage.PageID = @pageID AND (Folder.ID IS NOT NULL OR FolderPage.FolderID IN @rootFolders)");

            using (var scopeInstance = _scopeConnection.EnterUpdate())
            {
                foreach (var id in scopeInstance.FetchAll<Guid>(qry, new { pageID = lngPageID, rootFolders = new Guid[] { KnownFolder.Home } }))
                {
                    yield return id;
                }
            }
        }

        public IEnumerable<Folder> FetchFolders(long lngPageID)
        {
            string qry = _crudOperator.SelectStatement;
            // Only the join and page filter are appended to the operator's generated SELECT, so
            // the columns read come from FolderEntity.
            qry += "JOIN FolderPage ON (FolderPage.FolderID = Folder.ID) WHERE FolderPage.PageID = @pageID";

            using (var scopeInstance = _scopeConnection.EnterUpdate())
            {
                foreach (var folder in scopeInstance.FetchAll<FolderEntity>(qry, new { pageID = lngPageID }))
                {
                    yield return folder.ToDTO();
                }
            }
        }

        /// <summary>
        /// Returns the number of links deleted plus every requested folder, whether inserted or
        /// already present. With existing {A,B}, requested {B,C} and bReset true, A is deleted, B
        /// is counted and C is inserted, which gives 3. With bReset false, A stays and the result
        /// is 2.
        /// </summary>
        public int UpdateFolders(long lngPageID, IEnumerable<Guid> enumFolders, bool bReset)
        {
            int iUpdated = 0;

            var internalOperator = CRUDOperatorCache.Operator<FolderPageEntity>(_scopeConnection);

            using (var scopeInstance = _scopeConnection.EnterUpdate())
            {
                // ToDictionary throws if the page has two FolderPage rows with the same FolderID,
                // so that pair must stay unique.
                var folderLocations = FetchFolderLocations(lngPageID).ToDictionary(tl => tl.LocationID);

                // The HashSet drops duplicate requested IDs, so each folder is inserted or counted
                // once.
                var setNew = new HashSet<Guid>(enumFolders);

                if (bReset)
                {
                    foreach (var kvp in folderLocations)
                    {
                        if (!setNew.Contains(kvp.Key))
                        {
                            internalOperator.DeleteWhere(_scopeConnection, new { folderID = kvp.Key, pageID = lngPageID });
                            ++iUpdated;
                        }
                    }
                }

                foreach (var newFolder in setNew)
                {
                    if (folderLocations.TryGetValue(newFolder, out var folderLocation))
                    {
                        ++iUpdated;
                        continue;
                    }
                    else
                    {
                        var folderPage = FolderMapper.CreateEntity(newFolder, lngPageID);

                        internalOperator.Insert(_scopeConnection, folderPage);
                        ++iUpdated;
                    }
                }

                return iUpdated;
            }
        }

        public int RemoveFolders(long lngPageID)
        {
            int iUpdated = 0;

            var internalOperator = CRUDOperatorCache.Operator<FolderPageEntity>(_scopeConnection);

            using (var scopeInstance = _scopeConnection.EnterUpdate())
            {
                // The HashSet drains the lazy query before any delete runs. The result is the
                // number of distinct folder IDs. Orphan links other than Home are not returned by
                // FetchFolderIDs, so they are not deleted here.
                foreach (var id in new HashSet<Guid>(FetchFolderIDs(lngPageID)))
                {
                    internalOperator.DeleteWhere(_scopeConnection, new { folderID = id, pageID = lngPageID });
                    ++iUpdated;
                }
            }

            return iUpdated;
        }

        public IEnumerable<long> FetchPageIDs(Guid guidFolderID)
        {
            string qry = @"SELECT PageID FROM FolderPage WHERE FolderPage.FolderID = @FolderID";

            using (var scopeInstance = _scopeConnection.EnterUpdate())
            {
                foreach (var id in scopeInstance.FetchAll<long>(qry, new { FolderID = guidFolderID }))
                {
                    yield return id;
                }
            }
        }

        /// <summary>
        /// Copies every page of the source folder into the target folder, and when movePages is
        /// true it also removes the source link. The result is the number of pages in the source
        /// list, whether or not a target link already existed.
        /// </summary>
        public int TransferPages(Guid guidFolderFromID, Guid guidFolderToID, bool movePages)
        {
            int iUpdated = 0;

            var internalOperator = CRUDOperatorCache.Operator<FolderPageEntity>(_scopeConnection);

            using (var scopeInstance = _scopeConnection.EnterUpdate())
            {
                // The page IDs are copied into a list first, so later inserts and deletes on
                // FolderPage don't change the set being walked.
                var lstBefore = new List<long>(FetchPageIDs(guidFolderFromID));

                foreach (var pageID in lstBefore)
                {
                    // if the page has not been already moved
                    internalOperator.FetchUpdate(_scopeConnection, new { folderID = guidFolderToID, pageID = pageID }, () => FolderMapper.CreateEntity(guidFolderToID, pageID), folderPage => { }, true);

                    if (movePages)
                    {
                        internalOperator.DeleteWhere(_scopeConnection, new { folderID = guidFolderFromID, pageID = pageID });
                    }

                    ++iUpdated;
                }
            }

            return iUpdated;
        }

        /// <summary>
        /// Returns each link of the page with FolderID exposed as LocationID, so UpdateFolders can
        /// key them by folder.
        /// </summary>
        private IEnumerable<PageLocationConstruct> FetchFolderLocations(long lngPageID)
        {
            string qry = "SELECT FolderID as LocationID, PageID FROM FolderPage WHERE FolderPage.PageID = @pageID";

            using (var scopeInstance = _scopeConnection.EnterUpdate())
            {
                foreach (var row in scopeInstance.FetchAll<PageLocationConstruct>(qry, new { pageID = lngPageID }))
                {
                    yield return row;
                }
            }
        }
    }
}
