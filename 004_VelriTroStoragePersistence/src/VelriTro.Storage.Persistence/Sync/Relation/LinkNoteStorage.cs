/*
 * Keeps the local PageNote table, with one note per PageID, in step with a sync server.
 * SyncMaxServerVersion sums up the server versions of live notes for comparison with the server,
 * and MarkOutsideServerVersion flags rows the server range does not cover. SyncPushFetch returns
 * flagged rows and notes cleared to null, and SyncPushComplete clears those marks after a push.
 * SyncPullDelete and SyncPullUpdate apply server-side removals and changes.
 */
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
    public class LinkNoteStorage : ILinkNoteStorage
    {
        private readonly IScopeConnection _scopeConnection;
        private readonly ICRUDOperator<PageNoteEntity> _crudOperator;

        internal LinkNoteStorage(IScopeConnection scopeConnection)
        {
            _scopeConnection = scopeConnection;
            // The operator comes from a cache per entity type and supplies the base SELECT and the
            // FetchUpdate used for pulls.
            _crudOperator = CRUDOperatorCache.Operator<PageNoteEntity>(_scopeConnection);
        }


        public VersionSync SyncMaxServerVersion()
        {
            using (var scopeInstance = _scopeConnection.EnterUpdate())
            {
                // Only notes with text count. SUM acts as a checksum next to MIN, COUNT and MAX;
                // for example, versions 3, 5 and 9 give 3, 17, 3 and 9.
                string hqlQuery = @"SELECT MIN(ServerVersion) AS MinServerVersion, SUM(ServerVersion) AS CheckServerVersion, COUNT(ServerVersion) AS CountServerVersion, MAX(ServerVersion) AS MaxServerVersion FROM PageNote WHERE Note IS NOT NULL";
                return DTOMacro.FetchSingle<VersionSync>(scopeInstance, hqlQuery);
            }
        }

        public void MarkOutsideServerVersion(ulong minVersion, ulong maxVersion)
        {
            using (var scopeInstance = _scopeConnection.EnterUpdate())
            {
                // Catches rows with no server version as well as rows outside the range. A row at
                // ClientVersion 0 moves to 1, which makes SyncPushFetch return it.
                string hqlUpdate = @"UPDATE PageNote SET ClientVersion = ClientVersion + 1 WHERE IFNULL(ServerVersion,0) = 0 OR ServerVersion < @minVersion OR ServerVersion > @maxVersion";
                DTOMacro.Execute(scopeInstance, hqlUpdate, new
                {
                    minVersion = minVersion,
                    maxVersion = maxVersion
                });
            }
        }

        public IEnumerable<LinkNoteSync> SyncPushFetch(int quantity)
        {
            // quantity is formatted into the SQL text. LIMIT together with the DateModified,
            // PageID order gives oldest-first batches, and the iterator is lazy, so the query runs
            // only when the caller enumerates it.
            string hqlSync = _crudOperator.SelectStatement +
                             " WHERE ClientVersion > 0 OR Note IS NULL" +
                             string.Format(@" ORDER BY DateModified, PageID LIMIT {0}", quantity);
            foreach (PageNoteEntity tagPageEntity in _crudOperator.FetchWhere(_scopeConnection, hqlSync))
            {
                yield return LinkNoteSyncMapper.ToDTO(tagPageEntity);
            }
        }

        public void SyncPushComplete(IEnumerable<long> enumLinkNoteIDs)
        {
            string hqlOrphanDelete = "DELETE FROM PageNote WHERE Note IS NULL AND PageID IN @linkNoteIDList";

            string hqlActive = "UPDATE PageNote SET ClientVersion = 0 WHERE PageID IN @linkNoteIDList";

            // The set removes duplicate IDs before they fill the IN list.
            HashSet<long> setLinkIDs = new HashSet<long>(enumLinkNoteIDs);

            using (var scopeInstance = _scopeConnection.EnterUpdate())
            {
                // Cleared notes among the pushed IDs are removed outright. The update below then
                // resets the remaining rows to ClientVersion 0, all inside one update scope.
                DTOMacro.Execute(scopeInstance, hqlOrphanDelete, new
                {
                    linkNoteIDList = setLinkIDs
                });
                DTOMacro.Execute(scopeInstance, hqlActive, new
                {
                    linkNoteIDList = setLinkIDs
                });
            }
        }


        public void SyncPullDelete(IEnumerable<long> enumLinkNoteIDs)
        {
            string hqlDelete = "DELETE FROM PageNote WHERE PageID IN @linkNoteIDList";

            using (var scopeInstance = _scopeConnection.EnterUpdate())
            {
                // Deletes regardless of ClientVersion, so an unpushed local edit to one of these
                // notes is dropped.
                DTOMacro.Execute(scopeInstance, hqlDelete, new
                {
                    linkNoteIDList = enumLinkNoteIDs
                });
            }
        }

        public void SyncPullUpdate(IEnumerable<LinkNoteSync> enumLinkNotes)
        {
            using (_scopeConnection.EnterUpdate())
            {
                foreach (LinkNoteSync linkNoteUpdate in enumLinkNotes)
                {
                    // Lookup is by pageID. The first lambda builds a new entity with ToEntity, the
                    // second rewrites a fetched one in place, and both leave ClientVersion 0.
                    _crudOperator.FetchUpdate(_scopeConnection, new
                    {
                        pageID = linkNoteUpdate.ID
                    }, () => LinkNoteSyncMapper.ToEntity(linkNoteUpdate),
                        dto =>
                        {
                            LinkNoteSyncMapper.UpdateEntity(linkNoteUpdate, dto);
                        });
                }
            }
        }
    }
}
