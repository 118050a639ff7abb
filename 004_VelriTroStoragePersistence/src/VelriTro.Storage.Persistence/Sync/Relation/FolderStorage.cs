/*
 * Syncs the Folder table, keyed by a Guid ID. Version aggregates and out-of-range flagging decide
 * which folders must be sent up, and SyncPushFetch returns a batch of flagged or deleted folders.
 * SyncPushComplete settles the pushed IDs, while the two pull methods delete folders or merge the
 * server's changes. All methods share the scope connection given at construction.
 */
using System;
using System.Collections.Generic;
using WelmeLio.Core.Data.Persistance.CRM.Interface;
using WelmeLio.Core.Data.Persistance.CRM.Macro;
using WelmeLio.Core.Data.Persistance.CRM.Helper;
using VelriTro.Storage.Contract.Interface.Sync.Relation;
using VelriTro.Storage.Contract.Model.Sync;
using VelriTro.Storage.Contract.Model.Sync.Version;
using VelriTro.Storage.Persistence.Model.Table;
using VelriTro.Storage.Persistence.Sync.Mapper;
using System.Collections;

namespace VelriTro.Storage.Persistence.Sync.Relation
{
    public class FolderStorage
        : IFolderStorage
    {
        private readonly IScopeConnection _scopeConnection;
        private readonly ICRUDOperator<FolderEntity> _crudOperator;

        internal FolderStorage
        (
            IScopeConnection scopeConnection
        )
        {
            _scopeConnection = scopeConnection;
            _crudOperator = CRUDOperatorCache.Operator<FolderEntity>(_scopeConnection);
        }

        /// <summary>
        /// Aggregates over folders without a delete date; an empty table gives Count 0 and NULL for
        /// the other three values.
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
                       Folder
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
                // Flags folders whose server version is missing, zero or outside the given range
                // so they are pushed again; deleted folders are flagged too.
                const string sql = @"
                    UPDATE
                        Folder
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

        public IEnumerable<FolderSync> SyncPushFetch(int quantity)
        {
            // Returns at most quantity rows, oldest DateModified first with ties broken on ID. The
            // query runs only when the iterator is enumerated.
            string sql = _crudOperator.SelectStatement + " WHERE ClientVersion > 0 OR DateDeleted IS NOT NULL" +
                string.Format(" ORDER BY DateModified, ID LIMIT {0}", quantity); ;

            foreach (FolderEntity entity in _crudOperator.FetchWhere(_scopeConnection, sql))
            {
                yield return(FolderSyncMapper.ToDTO(entity));
            }
        }

        public void SyncPushComplete
        (
            IEnumerable<Guid> enumFolderIDs
        )
        {
            const string delFolder = @"DELETE FROM Folder WHERE DateDeleted IS NOT NULL AND ID IN @folderIDList";
            const string updFolder = @"UPDATE Folder SET ClientVersion = 0 WHERE ID IN @folderIDList";

            // The HashSet drops duplicate IDs, and the same set is bound to both statements.
            var setFolderIDList = new HashSet<Guid>(enumFolderIDs);
            using (var scopeInstance = _scopeConnection.EnterUpdate())
            {
                // The delete runs first and removes only pushed folders that carry a delete date.
                // The update that follows then resets ClientVersion to 0 on the pushed folders
                // that remain.
                DTOMacro.Execute(scopeInstance, delFolder, new
                {
                    folderIDList = setFolderIDList
                });

                DTOMacro.Execute(scopeInstance, updFolder, new
                {
                    folderIDList = setFolderIDList
                });
            }
        }

        public void SyncPullDelete
        (
            IEnumerable<Guid> enumFolderIDs
        )
        {
            // Unlike SyncPushComplete, this removes the listed folders whether or not they carry a
            // delete date.
            const string delFolder = @"DELETE FROM Folder WHERE ID IN @folderIDList";

            using (var scopeInstance = _scopeConnection.EnterUpdate())
            {
                DTOMacro.Execute(scopeInstance, delFolder, new
                {
                    folderIDList = enumFolderIDs
                });
            }
        }

        public void SyncPullUpdate
        (
            IEnumerable<FolderSync> enumFolders
        )
        {
            using (var scopeInstance = _scopeConnection.EnterUpdate())
            {
                foreach (FolderSync folderUpdate in enumFolders)
                {
                    // Each folder is matched on ID alone. FetchUpdate gets a factory for a new
                    // entity and a callback that copies the server values onto an existing one.
                    _crudOperator.FetchUpdate
                    (
                        _scopeConnection,
                        new { ID = folderUpdate.ID },
                        () => FolderSyncMapper.ToEntity(folderUpdate),
                        dto => FolderSyncMapper.UpdateEntity(folderUpdate, dto),
                        false
                    );
                }
            }
        }
    }
}
