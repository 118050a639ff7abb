/*
 * Supplies tag data for delta-based list synchronization: either all tag IDs, or full tag rows
 * changed since the monitor's last modification time. FetchAll builds one SELECT that attaches
 * each tag's link count and latest link change from TagPage and optionally filters it. It then
 * reports each row's two timestamps to the DeltaMonitor before mapping the row to TagView.
 */
using WelmeLio.Core.Data.Model.Common;
using WelmeLio.Core.Data.Persistance.CRM.Interface;
using WelmeLio.Core.Data.Persistance.CRM.Macro;
using System;
using System.Collections.Generic;
using System.Text;
using VelriTro.Storage.Contract.Model.Composite;
using VelriTro.Storage.Persistence.Mapper;
using VelriTro.Storage.Persistence.Model.View;

namespace VelriTro.Storage.Persistence.Storage.ListDelta
{
    public class TagFetch : WelmeLio.Core.Data.Model.Interfaces.StorageDelta.IListDeltaStorage<Guid, TagView>
    {
        private readonly IScopeConnection _scopeConnection;

        internal TagFetch(IScopeConnection scopeConnection)
        {
            _scopeConnection = scopeConnection;
        }
        public IEnumerable<Guid> FetchAllIDs()
        {
            using (IScopeInstance scope = _scopeConnection.EnterUpdate())
            {
                foreach(Guid idTag in DTOMacro.FetchAll<Guid>(scope, "SELECT ID FROM Tag"))
                    yield return idTag;
            }
        }

        /// <summary>
        /// Iterator method: the query, including the read of LastModified, is built only when
        /// enumeration starts, not when FetchAll is called.
        /// </summary>
        public IEnumerable<TagView> FetchAll(DeltaMonitor deltaMonitor)
        {
            dynamic dItem = new System.Dynamic.ExpandoObject();

            StringBuilder sbQuery = new StringBuilder();
            BaseFetchDetailQuery(sbQuery);

            // Without LastModified no WHERE clause is added, every tag is returned, and the
            // parameter object stays empty.
            if (deltaMonitor.LastModified.HasValue)
            {
                sbQuery.AppendLine("WHERE ");

                // A tag qualifies if its own row or any of its TagPage rows has a DateModified
                // newer than the cutoff, so a newer link alone is enough to send the tag again.
                sbQuery.AppendLine(
                @"Tag.ID IN (
                    SELECT	ID FROM	Tag WHERE DateModified > @dateModified
                    UNION
                    SELECT	TagID FROM TagPage WHERE DateModified > @dateModified
                )");

                dItem.dateModified = deltaMonitor.LastModified;
            }

            using (IScopeInstance scope = _scopeConnection.EnterUpdate())
            {
                foreach (dynamic dItemTagPageView in DTOMacro.FetchAll<TagViewConstruct>(scope, sbQuery.ToString(), dItem))
                {
                    TagViewConstruct tagView = (TagViewConstruct)dItemTagPageView;
                    // The monitor sees both timestamps, either of which may be null, before the
                    // caller receives the row.
                    deltaMonitor.CheckModified(GetModified(tagView));
                    yield return TagViewMapper.ToDTO(tagView);
                }
            }
        }
        #region support methods

        private void BaseFetchDetailQuery(StringBuilder sbQuery)
        {
            // The LEFT JOIN keeps tags without links; for those, LinkCount and LinkModified are
            // null. A tag with three TagPage rows gets LinkCount 3 and the latest of their
            // DateModified values as LinkModified.
            sbQuery.AppendLine(
                @"SELECT
                    Tag.ID		            as ID,
                    Tag.Name			    as Name,
                    Tag.DisplayColor        as DisplayColor,
                    --
                    tempCount.LinkCount     as LinkCount,
                    --
                    Tag.DateModified	    as TagModified,
                    tempCount.LinkModified  as LinkModified
                FROM
	                Tag
	                LEFT JOIN
	                (
		                SELECT	TagID,
				                COUNT(PageID) as LinkCount,
				                MAX(DateModified) as LinkModified
		                FROM TagPage
		                GROUP BY TagID
	                ) tempCount ON Tag.ID = tempCount.TagID");
        }

        IEnumerable<DateTime?> GetModified(TagViewConstruct tagView)
        {
            yield return tagView.TagModified;
            yield return tagView.LinkModified;
        }
        #endregion
    }

}
