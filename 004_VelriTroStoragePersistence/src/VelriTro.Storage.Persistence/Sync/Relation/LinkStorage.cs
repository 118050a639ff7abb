/*
 * Syncs page links, where each Page row belongs to a Site row, so one LinkSync carries both.
 * Version checks and flagging run on Page only. SyncPushFetch joins Page to Site through
 * BaseFetchDetailQuery and takes rows where either side is flagged or the page is deleted.
 * SyncPushComplete settles pages and sites through separate ID sets, and SyncPullUpdate merges the
 * site before the page.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using WelmeLio.Core.Data.Persistance.CRM.Interface;
using WelmeLio.Core.Data.Persistance.CRM.Macro;
using VelriTro.Storage.Contract.Interface.Sync.Relation;
using VelriTro.Storage.Contract.Model.Sync;
using VelriTro.Storage.Contract.Model.Sync.Version;
using VelriTro.Storage.Persistence.Model.Table;
using VelriTro.Storage.Persistence.Sync.Mapper;
using WelmeLio.Core.Data.Persistance.CRM.Helper;

namespace VelriTro.Storage.Persistence.Sync.Relation
{
    public class LinkStorage
        : ILinkStorage
    {
        private readonly IScopeConnection _scopeConnection;
        /// <summary>
        /// Both operators come from CRUDOperatorCache; they are used only by SyncPullUpdate to
        /// merge server data into Page and Site.
        /// </summary>
        private readonly ICRUDOperator<PageEntity> _crudOpPage;
        private readonly ICRUDOperator<SiteEntity> _crudOpSite;

        internal LinkStorage
        (
            IScopeConnection scopeConnection
        )
        {
            _scopeConnection = scopeConnection;
            _crudOpPage = CRUDOperatorCache.Operator<PageEntity>(_scopeConnection);
            _crudOpSite = CRUDOperatorCache.Operator<SiteEntity>(_scopeConnection);
        }

        /// <summary>
        /// The range covers live pages only; Site rows take no part in the version check.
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
                       Page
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
                // Only pages are flagged here. A site is pushed again only through its own
                // ClientVersion or as part of a joined row whose page is selected.
                const string sql = @"
                    UPDATE
                        Page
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

        public IEnumerable<LinkSync> SyncPushFetch(int quantity)
        {
            // A row is chosen if its page or site is flagged, or the page is deleted. Because the
            // site test applies to each joined row, one changed site puts all of its pages into
            // the batch, up to quantity rows.
            string sql = BaseFetchDetailQuery() + 
                " WHERE Page.ClientVersion > 0 OR Page.DateDeleted IS NOT NULL OR Site.ClientVersion > 0 " +
                string.Format("ORDER BY Page.DateModified, Page.ID LIMIT {0}", quantity); 

            // The scope stays open across yield return, so it closes only when the caller finishes
            // or disposes the enumeration.
            using (IScopeInstance scopeInstance = _scopeConnection.EnterUpdate())
            {
                foreach (LinkSync link in DTOMacro.FetchAll<LinkSync>(scopeInstance, sql))
                {
                    yield return link;
                }
            }
        }

        public void SyncPushComplete(IEnumerable<LinkKeySync> enumLinks)
        {
            const string linkNoteSql = @"DELETE FROM Page WHERE DateDeleted IS NOT NULL AND ID IN @pageIDList";
            const string linkSql = @"UPDATE Page SET ClientVersion = 0 WHERE ID IN @pageIDList";
            const string siteSql = @"UPDATE Site SET ClientVersion = 0 WHERE ID IN @siteIDList";

            // Duplicates collapse here: three links on the same site give three page IDs but only
            // one site ID.
            HashSet<long> setPageIDList = new HashSet<long>(
                enumLinks.Select(link => link.PageID));
            HashSet<long> setSiteIDList = new HashSet<long>(
                enumLinks.Select(link => link.SiteID));

            using (var scopeInstance = _scopeConnection.EnterUpdate())
            {
                // Pages with a delete date are removed first. The pushed pages that remain, and
                // all pushed sites, then get ClientVersion set to 0.
                DTOMacro.Execute(scopeInstance, linkNoteSql, new
                {
                    pageIDList = setPageIDList
                });

                DTOMacro.Execute(scopeInstance, linkSql, new
                {
                    pageIDList = setPageIDList
                });

                DTOMacro.Execute(scopeInstance, siteSql, new
                {
                    siteIDList = setSiteIDList
                });
            }
        }

        public void SyncPullUpdate(IEnumerable<LinkSync> enumLinks)
        {
            const string delPage = @"DELETE FROM Page WHERE ID = @pageID";

            using (var scopeInstance = _scopeConnection.EnterUpdate())
            {
                foreach (LinkSync linkUpdate in enumLinks)
                {
                    // A server deletion removes only the page row; its site stays.
                    if (linkUpdate.Deleted)
                    {
                        DTOMacro.Execute(scopeInstance, delPage, new
                        {
                            pageID = linkUpdate.Page_ID
                        });
                    }
                    else
                    {
                        // The site is merged before the page so that the page's SiteID points at
                        // an existing row. BaseFetchDetailQuery uses an inner join, which would
                        // leave out any page whose site is missing.
                        _crudOpSite.FetchUpdate
                        (
                            _scopeConnection,
                            new { ID = linkUpdate.Site_ID },
                            () => LinkSyncMapper.CreateSite(linkUpdate),
                            dto => LinkSyncMapper.UpdateSite(linkUpdate, dto),
                            false
                        );

                        _crudOpPage.FetchUpdate
                        (
                            _scopeConnection,
                            new { pageID = linkUpdate.Page_ID, siteID = linkUpdate.Site_ID },
                            () => LinkSyncMapper.CreatePage(linkUpdate),
                            dto => LinkSyncMapper.UpdatePage(linkUpdate, dto),
                            false
                        );
                    }
                }
            }
        }

        /// <summary>
        /// Returns the shared SELECT with no WHERE clause; callers append their own filter and
        /// ordering. Columns are aliased with Page_ and Site_ prefixes, Deleted is 0 or 1 depending
        /// on Page.DateDeleted, and ServerVersion comes from the page. AppendLine ends the text
        /// with a newline ahead of the appended clause.
        /// </summary>
        private string BaseFetchDetailQuery()
        {
            var sb = new StringBuilder();
            sb.AppendLine(@"SELECT
                    Page.ID                     AS Page_ID,
                    Page.Path                   AS Page_Path,
                    Page.Name                   AS Page_Name,
                    Page.Description            AS Page_Description,
                    Page.Rating                 AS Page_Rating,
                    Page.DateExpires            AS Page_Expires,
                    Page.DateLastClick          AS Page_LastClick,
                    --
                    Site.ID                     AS Site_ID,
                    Site.Path                   AS Site_Path,
                    Site.Description            AS Site_Description,
                    Site.Rating                 AS Site_Rating,
                    --
                    CASE WHEN Page.DateDeleted IS NULL THEN 0 ELSE 1 END as Deleted,
                    Page.ServerVersion          AS ServerVersion
                FROM
                    Page
		                JOIN Site ON (Site.ID = Page.SiteID)");

            return sb.ToString();
        }
    }
}
