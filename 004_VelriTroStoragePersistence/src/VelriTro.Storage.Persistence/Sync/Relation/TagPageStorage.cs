/*
 * Keeps the local TagPage link table, keyed by the pair TagID and PageID, in step with a sync
 * server. SyncMaxServerVersion summarises server versions of undeleted links, and
 * MarkOutsideServerVersion raises ClientVersion on links outside the server's range. SyncPushFetch
 * returns pending or soft-deleted links, and SyncPushComplete then handles each pushed DTO
 * according to its Deleted flag. There is no separate pull delete: SyncPullUpdate removes or
 * upserts each link as it arrives.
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
    public class TagPageStorage : ITagPageStorage
    {
        private readonly IScopeConnection _scopeConnection;
        private readonly ICRUDOperator<TagPageEntity> _crudOperator;


        internal TagPageStorage(IScopeConnection scopeConnection)
        {
            _scopeConnection = scopeConnection;
            _crudOperator = CRUDOperatorCache.Operator<TagPageEntity>(_scopeConnection);
        }


        public VersionSync SyncMaxServerVersion()
        {
            using (var scopeInstance = _scopeConnection.EnterUpdate())
            {
                // Soft-deleted links are left out of MIN, SUM, COUNT and MAX, so the totals
                // describe only live links.
                string hqlQuery = @"SELECT MIN(ServerVersion) AS MinServerVersion, SUM(ServerVersion) AS CheckServerVersion, COUNT(ServerVersion) AS CountServerVersion, MAX(ServerVersion) AS MaxServerVersion FROM TagPage WHERE DateDeleted IS NULL";
                return DTOMacro.FetchSingle<VersionSync>(scopeInstance, hqlQuery);
            }
        }

        public void MarkOutsideServerVersion(ulong minVersion, ulong maxVersion)
        {
            using (var scopeInstance = _scopeConnection.EnterUpdate())
            {
                // A null or zero ServerVersion, or one outside minVersion to maxVersion, raises
                // ClientVersion by 1. For example, with the range 4 to 10, rows at 0, 2 or 11 are
                // marked and a row at 7 is not.
                string hqlUpdate = @"UPDATE TagPage SET ClientVersion = ClientVersion + 1 WHERE IFNULL(ServerVersion,0) = 0 OR ServerVersion < @minVersion OR ServerVersion > @maxVersion";
                DTOMacro.Execute(scopeInstance, hqlUpdate, new
                {
                    minVersion = minVersion,
                    maxVersion = maxVersion
                });
            }
        }

        public IEnumerable<TagPageSync> SyncPushFetch(int quantity)
        {
            // A link is sent when it has unpushed changes or a delete date. Ties on DateModified
            // fall back to TagID and then PageID, so batches come in a fixed order; quantity sets
            // the LIMIT.
            string hqlSync = _crudOperator.SelectStatement +
                             " WHERE ClientVersion > 0 OR DateDeleted IS NOT NULL" +
                             string.Format(@" ORDER BY DateModified, TagID, PageID LIMIT {0}", quantity);
            foreach (TagPageEntity tagPageEntity in _crudOperator.FetchWhere(_scopeConnection, hqlSync))
            {
                yield return TagPageSyncMapper.ToDTO(tagPageEntity);
            }
        }

        public void SyncPushComplete(IEnumerable<TagPageSync> enumTagPages)
        {
            string hqlOrphanDelete = "DELETE FROM TagPage WHERE TagID = @tagID AND PageID = @pageID";

            string hqlActive = "UPDATE TagPage SET ClientVersion = 0 WHERE TagID = @tagID AND PageID = @pageID";

            using (var scopeInstance = _scopeConnection.EnterUpdate())
            {
                foreach (TagPageSync tagPage in enumTagPages)
                {
                    // The Deleted flag, taken from DateDeleted at fetch time, decides between
                    // removing the row and clearing its pending mark. Each pair runs its own
                    // statement.
                    if (tagPage.Deleted)
                    {
                        DTOMacro.Execute(scopeInstance, hqlOrphanDelete, new
                        {
                            tagID = tagPage.TagID,
                            pageID = tagPage.PageID
                        });
                    }
                    else
                    {
                        DTOMacro.Execute(scopeInstance, hqlActive, new
                        {
                            tagID = tagPage.TagID,
                            pageID = tagPage.PageID
                        });
                    }
                }
            }
        }

        public void SyncPullUpdate(IEnumerable<TagPageSync> enumTagPages)
        {
            string hqlOrphanDelete = "DELETE FROM TagPage WHERE TagID = @tagID AND PageID = @pageID";

            using (var scopeInstance = _scopeConnection.EnterUpdate())
            {
                foreach (TagPageSync tagUpdate in enumTagPages)
                {
                    // A server-side delete removes the row with no soft-delete stage.
                    if (tagUpdate.Deleted)
                    {
                        DTOMacro.Execute(scopeInstance, hqlOrphanDelete, new
                        {
                            tagID = tagUpdate.TagID,
                            pageID = tagUpdate.PageID
                        });
                    }
                    else
                    {
                        // Otherwise the pair is looked up. ToEntity builds a new link and
                        // UpdateEntity rewrites a fetched one, leaving ClientVersion 0 either way.
                        _crudOperator.FetchUpdate(_scopeConnection, new
                        {
                            tagID = tagUpdate.TagID,
                            pageID = tagUpdate.PageID
                        }, () => TagPageSyncMapper.ToEntity(tagUpdate),
                            dto =>
                            {
                                TagPageSyncMapper.UpdateEntity(tagUpdate, dto);
                            });
                    }
                }
            }
        }
    }
}
