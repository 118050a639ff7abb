/*
 * Reads, sets, moves and clears tag assignments stored as TagPage rows keyed by tag and page.
 * Every public method opens an update scope from the shared connection. Bulk reads and deletes run
 * raw SQL through DTOMacro in batches of at most 950 page ids. Per-page set and clear go through a
 * cached CRUD operator for TagPageEntity. Methods that change a given set of pages finish by
 * calling PageStorageOperations.UpdateLinkPagesModified with the full sequence inside the same
 * scope.
 */
using WelmeLio.Core.Data.Persistance.CRM.Helper;
using WelmeLio.Core.Data.Persistance.CRM.Interface;
using WelmeLio.Core.Data.Persistance.CRM.Macro;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Dynamic;
using System.Linq;
using System.Text;
using VelriTro.Storage.Contract.Interface.Common;
using VelriTro.Storage.Contract.Interface.Storage.Batch;
using VelriTro.Storage.Contract.Model.Composite;
using VelriTro.Storage.Persistence.Helper;
using VelriTro.Storage.Persistence.Macro;
using VelriTro.Storage.Persistence.Mapper;
using VelriTro.Storage.Persistence.Model.Table;

namespace VelriTro.Storage.Persistence.Storage.Batch
{
    public class LinkListTagStorage : ILinkListTagStorage
    {
        private readonly IScopeConnection _scopeConnection;

        /// <summary>
        /// Fetched once per storage from CRUDOperatorCache in the constructor, and used by SetTag
        /// and ClearTag.
        /// </summary>
        private readonly ICRUDOperator<TagPageEntity> _crudOperator;

        internal LinkListTagStorage(IScopeConnection scopeConnection)
        {
            _scopeConnection = scopeConnection;
            _crudOperator = CRUDOperatorCache.Operator<TagPageEntity>(scopeConnection);
        }

        protected IScopeConnection Connection => _scopeConnection;

        /// <summary>
        /// This is an iterator, so the scope opens on first enumeration. Counts are grouped within
        /// each batch, so when the ids span several batches the same TagID can be yielded more than
        /// once, each time with that batch's count. For example, a tag present on all 1000 given
        /// pages comes out as one row of 950 and one row of 50.
        /// </summary>
        public IEnumerable<LinkTag> FetchTags(IEnumerable<ILinkID> enumLinks)
        {
            using (IScopeInstance instance = _scopeConnection.EnterUpdate())
            {
                // Build tag view fetch query.
                string strQuery = MakeDTOFetchQuery();

                foreach (IEnumerable<ILinkID> enumBatchLinks in CollectionHelper.Partition(enumLinks, 950))
                {
                    // Bind link ids to query parameter.
                    dynamic specWHERE = MakeWHEREParams(enumBatchLinks);

                    foreach (LinkTag tagView in DTOMacro.FetchAll<LinkTag>(instance, strQuery, specWHERE))
                    {
                        // Fetch and pass out resulting tag counts.
                        yield return tagView;
                    }
                }
            }
        }

        /// <summary>
        /// For each page, FetchUpdate receives the tag and page id as match values, a factory that
        /// builds a new entity through TagMapper.CreateEntity, and an updater that refreshes an
        /// existing entity through TagMapper.UpdateEntity.
        /// </summary>
        public void SetTag(IEnumerable<ILinkID> enumLinks, Guid guidTag)
        {
            using (IScopeInstance instance = _scopeConnection.EnterUpdate())
            {
                // Set tag for each page.
                foreach (ILinkID linkUrl in enumLinks)
                {
                    // The lambdas capture linkUrl. Since C# 5, each foreach iteration has its own
                    // variable, so every call sees its own page.
                    _crudOperator.FetchUpdate(Connection,
                        new
                        {
                            tagID = guidTag,
                            pageID = linkUrl.PageID
                        },
                        () =>
                        {
                            return TagMapper.CreateEntity(guidTag, linkUrl.PageID);
                        },
                        (dto) =>
                        {
                            TagMapper.UpdateEntity(guidTag, linkUrl.PageID, dto);
                        }, true);
                }

                PageStorageOperations.UpdateLinkPagesModified(instance, enumLinks);
            }
        }

        /// <summary>
        /// Two statements reassign every page of guidTagFrom to guidTagTo. The UPDATE skips pages
        /// that already carry the target tag, so no page gets two rows for one tag. The DELETE then
        /// removes the from-tag rows left behind. Example: page A tagged only "from" is moved,
        /// while page B tagged with both keeps its "to" row and loses its "from" row.
        /// UpdateLinkPagesModified is not called here.
        /// </summary>
        public void MoveTagPages(Guid guidTagFrom, Guid guidTagTo)
        {
            using (IScopeInstance instance = _scopeConnection.EnterUpdate())
            {
                // Build move query.
                string strQuery = "UPDATE TagPage SET TagID = @tagToID, DateModified = @dateChange WHERE TagID = @tagFromID AND PageID NOT IN (SELECT PageID FROM TagPage WHERE TagID = @tagToID)";

                // Run query.
                DTOMacro.Execute(instance, strQuery, new
                {
                    tagToID = guidTagTo,
                    tagFromID = guidTagFrom,
                    dateChange = DateTime.Now
                });

                // Build delete query.
                strQuery = "DELETE FROM TagPage WHERE TagID = @tagFromID";

                // Run query.
                DTOMacro.Execute(instance, strQuery, new
                {
                    tagFromID = guidTagFrom,
                    dateChange = DateTime.Now
                });
            }
        }

        /// <summary>
        /// Deletes through the operator, matching on both tag and page, once per given page. Other
        /// tags on those pages stay in place.
        /// </summary>
        public void ClearTag(IEnumerable<ILinkID> enumLinks, Guid guidTag)
        {
            using (IScopeInstance instance = _scopeConnection.EnterUpdate())
            {
                foreach (ILinkID linkUrl in enumLinks)
                {
                    _crudOperator.DeleteWhere(Connection, new
                    {
                        tagID = guidTag,
                        pageID = linkUrl.PageID
                    });
                }

                PageStorageOperations.UpdateLinkPagesModified(instance, enumLinks);
            }
        }

        /// <summary>
        /// Removes every tag from the given pages, in batches of at most 950 ids. All given pages
        /// are then marked modified.
        /// </summary>
        public void ClearTags(IEnumerable<ILinkID> enumLinks)
        {
            using (IScopeInstance instance = _scopeConnection.EnterUpdate())
            {
                // Build query.
                string strQuery = "DELETE FROM TagPage WHERE PageID IN @pageIDList";

                foreach (IEnumerable<ILinkID> enumBatchLinks in CollectionHelper.Partition(enumLinks, 950))
                {
                    // Bind id list param to query string.
                    DTOMacro.Execute(instance, strQuery, new
                    {
                        pageIDList = enumBatchLinks.Select(p => p.PageID),
                        dateModified = DateTime.Now
                    });
                }

                PageStorageOperations.UpdateLinkPagesModified(instance, enumLinks);
            }
        }

        /// <summary>
        /// Selects one row per TagID, holding the number of TagPage rows among the bound pages.
        /// </summary>
        private string MakeDTOFetchQuery()
        {
            string strCountItem = "TagID as TagID, COUNT(PageID) as PageCount";

            // Return fetch query for DTO.
            return MakeFetchQuery(strCountItem, true);
        }

        private string MakeFetchQuery(string strItems, bool bGroup)
        {
            StringBuilder sbQuery = new StringBuilder();

            // Add query lines.
            sbQuery.AppendLine("SELECT");
            sbQuery.AppendLine(strItems);
            sbQuery.AppendLine(@"FROM TagPage");
            sbQuery.AppendLine("WHERE PageID IN @pageIDList");

            // GROUP BY is required because the SELECT mixes the plain TagID column with COUNT.
            // Without grouping, that column list is not a valid aggregate query.
            if (bGroup)
            {
                sbQuery.AppendLine("GROUP BY TagID");
            }

            return sbQuery.ToString();
        }

        private dynamic MakeWHEREParams(IEnumerable<ILinkID> enumLinks)
        {
            dynamic dynamicParams = new ExpandoObject();

            dynamicParams.pageIDList = enumLinks.Select(p => p.PageID);

            return dynamicParams;
        }
    }
}
