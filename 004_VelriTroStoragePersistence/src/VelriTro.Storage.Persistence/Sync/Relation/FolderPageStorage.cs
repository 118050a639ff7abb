/*
 * Keeps the FolderPage link table, keyed by the pair FolderID and PageID, in step with a server
 * during sync. SyncMaxServerVersion and MarkOutsideServerVersion compare local rows with the
 * server's version range and flag stray rows by raising ClientVersion. SyncPushFetch then returns
 * batches of flagged or deleted rows, and SyncPushComplete clears or removes them once the server
 * has taken them. SyncPullUpdate applies the server's changes, and every method works through the
 * one scope connection given at construction.
 */
using System.Collections.Generic;
using WelmeLio.Core.Data.Persistance.CRM.Interface;
using WelmeLio.Core.Data.Persistance.CRM.Macro;
using WelmeLio.Core.Data.Persistance.CRM.Helper;
using VelriTro.Storage.Contract.Interface.Sync.Relation;
using VelriTro.Storage.Contract.Model.Sync;
using VelriTro.Storage.Contract.Model.Sync.Version;
using VelriTro.Storage.Persistence.Model.Table;
using VelriTro.Storage.Persistence.Sync.Mapper;

namespace VelriTro.Storage.Persistence.Sync.Relation
{
    public class FolderPageStorage
        : IFolderPageStorage
    {
        private readonly IScopeConnection _scopeConnection;
        /// <summary>
        /// Taken once from CRUDOperatorCache in the constructor; it supplies the base SELECT text
        /// and the fetch-or-update helper used by the push and pull methods.
        /// </summary>
        private readonly ICRUDOperator<FolderPageEntity> _crudOperator;

        internal FolderPageStorage
        (
            IScopeConnection scopeConnection
        )
        {
            _scopeConnection = scopeConnection;
            _crudOperator = CRUDOperatorCache.Operator<FolderPageEntity>(_scopeConnection);
        }

        /// <summary>
        /// Deleted rows are left out, and the aggregates skip NULL versions. Live versions 3, 5 and
        /// 9 give Min 3, Check 17, Count 3 and Max 9. With no live rows, Count is 0 and the other
        /// three come back NULL.
        /// </summary>
        public VersionSync SyncMaxServerVersion()
        {
            using (var scopeInstance = _scopeConnection.EnterUpdate())
            {
                const string sqlVersion = @"
                    SELECT
                        MIN(ServerVersion) AS MinServerVersion,
                        SUM(ServerVersion) AS CheckServerVersion,
                        COUNT(ServerVersion) AS CountServerVersion,
                        MAX(ServerVersion) AS MaxServerVersion
                    FROM
                       FolderPage
                    WHERE
                        DateDeleted IS NULL";

                return
                    DTOMacro.FetchSingle<VersionSync>
                    (
                        scopeInstance,
                        sqlVersion
                    );
            }
        }

        public void MarkOutsideServerVersion
        (
            ulong minVersion,
            ulong maxVersion
        )
        {
            using (var scopeInstance = _scopeConnection.EnterUpdate())
            {
                // Rows with no server version, a zero one, or one outside [minVersion, maxVersion]
                // get ClientVersion raised, so SyncPushFetch picks them up. For a range of 10 to
                // 20, versions 5, 25 and NULL are flagged, while 10, 15 and 20 are not. Deleted
                // rows are not excluded here.
                const string sql = @"
                    UPDATE
                        FolderPage
                    SET
                        ClientVersion  = ClientVersion + 1
                    WHERE
                        IFNULL(ServerVersion,0) = 0 OR
                        ServerVersion < @minVersion OR
                        ServerVersion > @maxVersion";

                DTOMacro.Execute(scopeInstance, sql, new
                {
                    minVersion = minVersion,
                    maxVersion = maxVersion
                });
            }
        }

        /// <summary>
        /// Being an iterator, this runs no query until the result is enumerated. The batch holds at
        /// most quantity rows, oldest DateModified first, with ties broken on the composite key.
        /// </summary>
        public IEnumerable<FolderPageSync> SyncPushFetch(int quantity)
        {
            string sql = _crudOperator.SelectStatement + " WHERE ClientVersion > 0 OR DateDeleted IS NOT NULL" +
                string.Format(" ORDER BY DateModified, FolderID, PageID LIMIT {0}", quantity); ;

            foreach (FolderPageEntity entity in _crudOperator.FetchWhere(_scopeConnection, sql))
            {
                yield return (FolderPageSyncMapper.ToDTO(entity));
            }
        }

        public void SyncPushComplete(IEnumerable<FolderPageSync> enumFolderPages)
        {
            const string delFolderPage = @"DELETE FROM FolderPage WHERE FolderID = @folderID AND PageID = @pageID";
            const string updFolderPage = @"UPDATE FolderPage SET ClientVersion = 0 WHERE FolderID = @folderID AND PageID = @pageID";

            using (var scopeInstance = _scopeConnection.EnterUpdate())
            {
                foreach (FolderPageSync folderPage in enumFolderPages)
                {
                    // The choice follows the Deleted flag on the pushed DTO. Deletions are
                    // removed; other rows get ClientVersion reset to 0, so the next SyncPushFetch
                    // skips them unless they carry a delete date.
                    if (folderPage.Deleted)
                    {
                        DTOMacro.Execute(scopeInstance, delFolderPage, new
                        {
                            folderID = folderPage.FolderID,
                            pageID = folderPage.PageID
                        });
                    }
                    else
                    {
                        DTOMacro.Execute(scopeInstance, updFolderPage, new
                        {
                            folderID = folderPage.FolderID,
                            pageID = folderPage.PageID
                        });
                    }
                }
            }
        }

        public void SyncPullUpdate
        (
            IEnumerable<FolderPageSync> enumFolderPages
        )
        {
            const string delFolderPage = @"DELETE FROM FolderPage WHERE FolderID = @folderID AND PageID = @pageID";

            using (var scopeInstance = _scopeConnection.EnterUpdate())
            {
                foreach (FolderPageSync folderUpdate in enumFolderPages)
                {
                    // A server deletion removes the row by its two keys; anything else is merged
                    // through FetchUpdate.
                    if (folderUpdate.Deleted)
                    {
                        DTOMacro.Execute(scopeInstance, delFolderPage, new
                        {
                            folderID = folderUpdate.FolderID,
                            pageID = folderUpdate.PageID
                        });
                    }
                    else
                    {
                        // The row is matched on both IDs. FetchUpdate gets a factory for a fresh
                        // entity and a callback that copies the update onto an existing one, and
                        // decides for itself which of the two runs.
                        _crudOperator.FetchUpdate
                        (
                            _scopeConnection,
                            new { folderID = folderUpdate.FolderID, pageID = folderUpdate.PageID },
                            () => FolderPageSyncMapper.ToEntity(folderUpdate),
                            dto => FolderPageSyncMapper.UpdateEntity(folderUpdate, dto),
                            false
                        );
                    }
                }
            }
        }
    }
}
