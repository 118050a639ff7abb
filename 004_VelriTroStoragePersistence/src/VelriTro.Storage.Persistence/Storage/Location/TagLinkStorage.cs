/*
 * Manages the links between pages and tags stored in the TagPage table: listing a page's tags,
 * syncing them to a requested set, removing them all, and merging one tag's pages into another.
 * Each public method opens its own update scope, and read methods are lazy iterators that hold the
 * scope only while they are enumerated. Writes use a TagPageEntity operator. Reads that return
 * whole tags use the TagEntity operator from the constructor. TransferPages always deletes the
 * source link after the target link is ensured.
 */
using WelmeLio.Core.Data.Persistance.CRM.Interface;
using WelmeLio.Core.Data.Persistance.CRM.Macro;
using System;
using System.Collections.Generic;
using VelriTro.Storage.Contract.Interface.Storage.Location;
using VelriTro.Storage.Contract.Model.Storage;
using VelriTro.Storage.Persistence.Model.Lifetime;
using VelriTro.Storage.Persistence.Model.Table;
using VelriTro.Storage.Persistence.Mapper;
using System.Linq;
using WelmeLio.Core.Data.Persistance.CRM.Helper;

namespace VelriTro.Storage.Persistence.Storage.Location
{
    public class TagLinkStorage : ITagLinkStorage
    {
        private readonly IScopeConnection _scopeConnection;

        private readonly ICRUDOperator<TagEntity> _crudOperator;

        internal TagLinkStorage(IScopeConnection scopeConnection)
        {
            _scopeConnection            = scopeConnection;
            _crudOperator               = CRUDOperatorCache.Operator<TagEntity>(_scopeConnection);
        }

        public IEnumerable<Guid> FetchTagIDs(long lngPageID)
        {
            string qry = String.Concat
            (@"SELECT Tag.ID FROM Tag JOIN TagPage ON (TagPage.TagID = Tag.ID) WHERE TagPage.PageID = @pageID");

            using (var scopeInstance = _scopeConnection.EnterUpdate())
            {
                foreach (var id in scopeInstance.FetchAll<Guid>(qry, new { pageID = lngPageID }))
                {
                    yield return id;
                }
            }
        }

        public IEnumerable<Tag> FetchTags(long lngPageID)
        {
            string qry = _crudOperator.SelectStatement;
            // Only the join and page filter are appended to the TagEntity operator's generated
            // SELECT.
            qry += "JOIN TagPage ON (TagPage.TagID = Tag.ID) WHERE TagPage.PageID = @pageID";

            using (var scopeInstance = _scopeConnection.EnterUpdate())
            {
                foreach (var tag in scopeInstance.FetchAll<TagEntity>(qry, new { pageID = lngPageID }))
                {
                    yield return tag.ToDTO();
                }
            }
        }

        public IEnumerable<long> FetchPageIDs(Guid guidTagID)
        {
            string qry = @"SELECT PageID FROM TagPage WHERE TagPage.TagID = @tagID";

            using (var scopeInstance = _scopeConnection.EnterUpdate())
            {
                foreach (var id in scopeInstance.FetchAll<long>(qry, new { tagID = guidTagID }))
                {
                    yield return id;
                }
            }
        }

        /// <summary>
        /// Counts deletions plus every requested tag, whether it was inserted or already linked.
        /// With existing {A,B}, requested {B,C} and bReset true, the result is 3.
        /// </summary>
        public int UpdateTags(long lngPageID, IEnumerable<Guid> enumTags, bool bReset)
        {
            int iUpdated = 0;

            var internalOperator = CRUDOperatorCache.Operator<TagPageEntity>(_scopeConnection);

            using (var scopeInstance = _scopeConnection.EnterUpdate())
            {
                // ToDictionary throws on a duplicate TagID for the same page.
                var tagLocations = FetchTagLocations(lngPageID).ToDictionary(tl => tl.LocationID);
                
                var setNew = new HashSet<Guid>(enumTags);

                if (bReset)
                {
                    foreach (var kvp in tagLocations)
                    {
                        if (!setNew.Contains(kvp.Key))
                        {
                            internalOperator.DeleteWhere(_scopeConnection, new { tagID = kvp.Key, pageID = lngPageID });
                            ++iUpdated;
                        }
                    }
                }

                foreach (var newTag in setNew)
                {
                    if (tagLocations.TryGetValue(newTag, out var tag))
                    {
                        ++iUpdated;
                        continue;
                    }
                    else
                    {
                        var tagPage = TagMapper.CreateEntity(newTag, lngPageID);

                        internalOperator.Insert(_scopeConnection, tagPage);
                        ++iUpdated;
                    }
                }

                return iUpdated;
            }
        }

        public int RemoveTags(long lngPageID)
        {
            int iUpdated = 0;

            var internalOperator = CRUDOperatorCache.Operator<TagPageEntity>(_scopeConnection);

            using (var scopeInstance = _scopeConnection.EnterUpdate())
            {
                // The HashSet drains the lazy query before deleting, and it counts each distinct
                // tag once.
                foreach (var id in new HashSet<Guid>(FetchTagIDs(lngPageID)))
                {
                    internalOperator.DeleteWhere(_scopeConnection, new { tagID = id, pageID = lngPageID });
                    ++iUpdated;
                }
            }

            return iUpdated;
        }

        /// <summary>
        /// Moves every page from the source tag to the target tag and returns the number of pages
        /// moved. The list is built first, so the deletes don't change the pages being walked.
        /// </summary>
        public int TransferPages(Guid guidTagFromID, Guid guidTagToID)
        {
            int iUpdated = 0;

            var internalOperator = CRUDOperatorCache.Operator<TagPageEntity>(_scopeConnection);

            using (var scopeInstance = _scopeConnection.EnterUpdate())
            {
                var lstBefore = new List<long>(FetchPageIDs(guidTagFromID));

                foreach (var pageID in lstBefore)
                {
                    // if the page has not been already moved
                    internalOperator.FetchUpdate(_scopeConnection, new { tagID = guidTagToID, pageID = pageID }, () => TagMapper.CreateEntity(guidTagToID, pageID), tagPage => { }, true);

                    internalOperator.DeleteWhere(_scopeConnection, new { tagID = guidTagFromID, pageID =  pageID });

                    ++iUpdated;
                }
            }

            return iUpdated;
        }

        /// <summary>
        /// Exposes TagID as LocationID so UpdateTags can key the page's existing links by tag.
        /// </summary>
        private IEnumerable<PageLocationConstruct> FetchTagLocations(long lngPageID)
        {
            string qry = "SELECT TagID as LocationID, PageID FROM TagPage WHERE TagPage.PageID = @pageID";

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
