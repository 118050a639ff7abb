/*
 * Keeps the local Tag table, keyed by ID, in step with a sync server. SyncMaxServerVersion
 * summarises server versions of tags without a DateDeleted, and MarkOutsideServerVersion raises
 * ClientVersion on tags outside the server's range, so SyncPushFetch returns them along with the
 * soft-deleted ones. SyncPushComplete removes pushed soft-deleted tags and clears the mark on the
 * rest. SyncPullDelete and SyncPullUpdate apply the server's removals and changes.
 */
using System;
using System.Collections.Generic;
using WelmeLio.Core.Data.Persistance.CRM.Interface;
using WelmeLio.Core.Data.Persistance.CRM.Helper;
using WelmeLio.Core.Data.Persistance.CRM.Macro;
using VelriTro.Storage.Contract.Interface.Sync.Relation;
using VelriTro.Storage.Contract.Model.Sync;
using VelriTro.Storage.Contract.Model.Sync.Version;
using VelriTro.Storage.Persistence.Model.Table;
using VelriTro.Storage.Persistence.Sync.Mapper;

namespace VelriTro.Storage.Persistence.Sync.Relation
{
    public class TagStorage : ITagStorage 
    {
        private readonly IScopeConnection _scopeConnection;
        private readonly ICRUDOperator<TagEntity> _crudOperator;

        internal TagStorage(IScopeConnection scopeConnection)
        {
            _scopeConnection = scopeConnection;
            _crudOperator = CRUDOperatorCache.Operator<TagEntity>(_scopeConnection);
        }

        public VersionSync SyncMaxServerVersion()
        {
            using (var scopeInstance = _scopeConnection.EnterUpdate())
            {
                // For example, live tags at versions 2, 2 and 6 give min 2, sum 10, count 3 and
                // max 6.
                string hqlQuery = @"SELECT MIN(ServerVersion) AS MinServerVersion, SUM(ServerVersion) AS CheckServerVersion, COUNT(ServerVersion) AS CountServerVersion, MAX(ServerVersion) AS MaxServerVersion FROM Tag WHERE DateDeleted IS NULL";
                return DTOMacro.FetchSingle<VersionSync>(scopeInstance, hqlQuery);
            }
        }

        public void MarkOutsideServerVersion(ulong minVersion, ulong maxVersion)
        {
            using (var scopeInstance = _scopeConnection.EnterUpdate())
            {
                // A tag at ClientVersion 0 goes to 1 and so counts as pending.
                string hqlUpdate = @"UPDATE Tag SET ClientVersion = ClientVersion + 1 WHERE IFNULL(ServerVersion,0) = 0 OR ServerVersion < @minVersion OR ServerVersion > @maxVersion";
                DTOMacro.Execute(scopeInstance, hqlUpdate, new
                {
                    minVersion = minVersion,
                    maxVersion = maxVersion
                });
            }
        }

        public IEnumerable<TagSync> SyncPushFetch(int quantity)
        {
            // quantity is formatted into the LIMIT, and ordering by DateModified then ID keeps
            // batches stable. Nothing is queried until the caller enumerates the result.
            string hqlSync = _crudOperator.SelectStatement +
                             " WHERE ClientVersion > 0 OR DateDeleted IS NOT NULL" +
                             string.Format(@" ORDER BY DateModified, ID LIMIT {0}",quantity);
            foreach (TagEntity tagEntity in _crudOperator.FetchWhere(_scopeConnection, hqlSync))
            {
                yield return TagSyncMapper.ToDTO(tagEntity);
            }
        }

        public void SyncPushComplete(IEnumerable<Guid> enumTagIDs)
        {
            // Only pushed IDs that are also soft-deleted are removed. The update then sets
            // ClientVersion 0 on the pushed IDs that are still present.
            string hqlOrphanDelete = "DELETE FROM Tag WHERE DateDeleted IS NOT NULL AND ID IN @tagIDList";

            string hqlActive = "UPDATE Tag SET ClientVersion = 0 WHERE ID IN @tagIDList";

            // Duplicates collapse here, and both statements share the same set inside one update
            // scope.
            HashSet<Guid> setTagIDs = new HashSet<Guid>(enumTagIDs);

            using (var scopeInstance = _scopeConnection.EnterUpdate())
            {
                DTOMacro.Execute(scopeInstance,hqlOrphanDelete, new
                {
                    tagIDList = setTagIDs
                });
                DTOMacro.Execute(scopeInstance, hqlActive, new
                {
                    tagIDList = setTagIDs
                });
            }
        }

        public void SyncPullDelete(IEnumerable<Guid> enumTagIDs)
        {
            string hqlDelete = "DELETE FROM Tag WHERE ID IN @tagIDList";

            using (var scopeInstance = _scopeConnection.EnterUpdate())
            {
                // Rows are removed regardless of ClientVersion or DateDeleted, so unpushed local
                // edits to these tags are lost.
                DTOMacro.Execute(scopeInstance, hqlDelete, new
                {
                    tagIDList = enumTagIDs
                });
            }
        }

        public void SyncPullUpdate(IEnumerable<TagSync> enumTags)
        {
            using (_scopeConnection.EnterUpdate())
            {
                foreach (TagSync tagUpdate in enumTags)
                {
                    // Lookup is by id. ToEntity builds a new tag and UpdateEntity rewrites a
                    // fetched one, and both leave ClientVersion 0.
                    _crudOperator.FetchUpdate(_scopeConnection, new
                    {
                        id = tagUpdate.ID
                    }, () => TagSyncMapper.ToEntity(tagUpdate),
                        dto =>
                        {
                            TagSyncMapper.UpdateEntity(tagUpdate, dto);
                        });
                }
            }
        }
    }
}
