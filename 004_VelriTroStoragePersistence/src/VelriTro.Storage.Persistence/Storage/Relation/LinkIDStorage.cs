/*
 * Data access for the pages (links) a link checker works on, run against the Page, Site,
 * PageOnline, SiteOnline, FolderPage and CheckLock tables. The selection queries skip every page
 * that has a CheckLock row with entity 'P', so SetCheckLock hides a page from them until
 * ResetCheckLock deletes that row. Each method opens its own scope through EnterUpdate and
 * disposes it when the method or enumeration ends. The select methods are iterators, so their SQL
 * runs only when the caller enumerates the result.
 */
using System;
using System.Collections.Generic;
using System.Dynamic;

using WelmeLio.Core.Data.Persistance.CRM.Interface;
using WelmeLio.Core.Data.Persistance.CRM.Macro;

using VelriTro.Storage.Contract.Constant;
using VelriTro.Storage.Contract.Interface.Common;
using VelriTro.Storage.Contract.Structure;

namespace VelriTro.Storage.Persistence.Storage.Relation
{
    /// <summary>
    /// Groups the page queries and updates behind one connection, which is passed in by code in the
    /// same assembly.
    /// </summary>
    public class LinkIDStorage
    {
        /// <summary>
        /// Source of the scopes that every method opens and disposes for each call.
        /// </summary>
        private readonly IScopeConnection _scopeConnection;

        /// <summary>
        /// Internal, so only code in this assembly can create the storage.
        /// </summary>
        internal LinkIDStorage(IScopeConnection scopeConnection)
        {
            _scopeConnection = scopeConnection;
        }

        /// <summary>
        /// Records a click on the page with matching PageID and SiteID. DateTime.Now is read twice,
        /// so the two stored times are local time and can differ by a few ticks.
        /// </summary>
        public void UpdateLinkClicked(ILinkID linkID, string browserID)
        {
            const string sql =
                            "UPDATE Page SET\r\n" +
                            "                                BrowserID       = @BrowserID,\r\n" +
                            "                                DateLastClick   = @LastClick,\r\n" +
                            "                                DateModified    = @LastModified\r\n" +
                            "                            WHERE\r\n" +
                            "                                ID = @PageID AND SiteID = @SiteID";

            // An empty browser ID is stored as NULL rather than an empty string, so "" and null
            // give the same row state.
            browserID = String.IsNullOrEmpty(browserID) ? null : browserID;

            using (var scopeInstance = _scopeConnection.EnterUpdate())
            {
                DTOMacro.Execute(scopeInstance, sql, new { BrowserID = browserID, LastClick = DateTime.Now, LastModified = DateTime.Now, PageID = linkID.PageID, SiteID = linkID.SiteID });
            }
        }

        /// <summary>
        /// Removes the page row matched by both PageID and SiteID; this method does not touch
        /// CheckLock rows for that page.
        /// </summary>
        public void DeleteLinkPage(ILinkID linkID)
        {
            const string sql =
                            "DELETE FROM Page\r\n" +
                            "                            WHERE   ID = @PageID AND SiteID = @SiteID";

            using (var scopeInstance = _scopeConnection.EnterUpdate())
            {
                DTOMacro.Execute(scopeInstance, sql, new { PageID = linkID.PageID, SiteID = linkID.SiteID });
            }
        }

        /// <summary>
        /// Returns up to ten unlocked pages that have no PageOnline row or whose status is
        /// RequestTimedOut. The query has no ORDER BY, so the database decides which ten come back.
        /// </summary>
        public IEnumerable<LinkURL> GetUncheckedLinks()
        {
            string sql;
            dynamic paramObject = new ExpandoObject();

            sql =
                "SELECT\r\n" +
                "                                Site.ID     as SiteID,\r\n" +
                "                                Site.Path   as SitePath,\r\n" +
                "                                Page.ID     as PageID,\r\n" +
                "                                Page.Path\tas PagePath\r\n" +
                "                            FROM Page\r\n" +
                "\t\t                        JOIN        Site ON (Site.ID = Page.SiteID)\r\n" +
                "\t\t                        LEFT JOIN   PageOnline ON (PageOnline.PageID = Page.ID AND PageOnline.SiteID = Page.SiteID)\r\n" +
                "\t\t                        LEFT JOIN   CheckLock ON (CheckLock.LockEntity = 'P' AND CheckLock.LockID = Page.ID)\r\n" +
                "                            WHERE\r\n" +
                "                                CheckLock.LockID IS NULL AND\r\n" +
                "                                (PageOnline.PageID IS NULL OR PageOnline.OnlineStatus = @onlineStatus)\r\n" +
                "                            LIMIT 10";

            // Bound as a parameter, so the status value never becomes part of the SQL text.
            paramObject.onlineStatus = OnlineState.RequestTimedOut;

            // Because this is an iterator, the scope opens only on the first MoveNext and stays
            // open until enumeration finishes or the enumerator is disposed.
            using (var scopeInstance = _scopeConnection.EnterUpdate())
            {
                foreach (LinkURL result in DTOMacro.FetchAll<LinkURL>(scopeInstance, sql, paramObject))
                {
                    yield return result;
                }
            }
        }

        /// <summary>
        /// Works like GetUncheckedLinks but only for pages that a FolderPage row ties to the given
        /// folder. The flag changes both the comparison operator and the bound status. False keeps
        /// pages whose status equals RequestTimedOut. True keeps pages whose status is anything but
        /// Invalid, so RequestTimedOut rows are included too.
        /// </summary>
        public IEnumerable<LinkURL> GetUncheckedFolderLinks(Guid guidFolderID, bool bIncludeInvalid)
        {
            string sql;
            dynamic paramObject = new ExpandoObject();

            sql =
                "SELECT\r\n" +
                "                                Site.ID     as SiteID,\r\n" +
                "                                Site.Path   as SitePath,\r\n" +
                "                                Page.ID     as PageID,\r\n" +
                "                                Page.Path\tas PagePath\r\n" +
                "                            FROM Page\r\n" +
                "\t\t                        JOIN        Site ON (Site.ID = Page.SiteID)\r\n" +
                "                                JOIN\t    FolderPage ON (FolderPage.PageID = Page.ID)\r\n" +
                "\t\t                        LEFT JOIN   PageOnline ON (PageOnline.PageID = Page.ID AND PageOnline.SiteID = Page.SiteID)\r\n" +
                "\t\t                        LEFT JOIN   CheckLock ON (CheckLock.LockEntity = 'P' AND CheckLock.LockID = Page.ID)\r\n" +
                "                            WHERE\r\n" +
                "                                CheckLock.LockID IS NULL AND\r\n" +
                "                                FolderID = @folderID AND\r\n" +
                "                                (PageOnline.PageID IS NULL OR PageOnline.OnlineStatus " + (bIncludeInvalid ? "<>" : "=") + " @onlineStatus)\r\n" +
                "                            LIMIT 10";

            paramObject.folderID        = guidFolderID;
            // Example: bIncludeInvalid = true yields "OnlineStatus <> @onlineStatus" with Invalid
            // bound. Pages with no PageOnline row still pass through the IS NULL branch.
            paramObject.onlineStatus    = bIncludeInvalid ? OnlineState.Invalid : OnlineState.RequestTimedOut;

            using (var scopeInstance = _scopeConnection.EnterUpdate())
            {
                foreach (LinkURL result in DTOMacro.FetchAll<LinkURL>(scopeInstance, sql, paramObject))
                {
                    yield return result;
                }
            }
        }

        /// <summary>
        /// Returns up to ten unlocked pages that need a check. A page qualifies if it lacks a
        /// SiteOnline row or a PageOnline row, timed out last time, or was last checked before now
        /// minus the window. SiteOnline is joined on PageID as well as SiteID.
        /// </summary>
        public IEnumerable<LinkURL> GetLinksToCheck(TimeSpan spanWindow)
        {
            string sql;
            dynamic paramObject = new ExpandoObject();

            sql =
                "SELECT\r\n" +
                "                                Site.ID     as SiteID,\r\n" +
                "                                Site.Path   as SitePath,\r\n" +
                "                                Page.ID     as PageID,\r\n" +
                "                                Page.Path\tas PagePath\r\n" +
                "                            FROM Page\r\n" +
                "\t\t                        JOIN Site ON (Site.ID = Page.SiteID)\r\n" +
                "\t\t                        LEFT JOIN SiteOnline ON (SiteOnline.PageID = Page.ID AND SiteOnline.SiteID = Page.SiteID)\r\n" +
                "\t\t                        LEFT JOIN PageOnline ON (PageOnline.PageID = Page.ID AND PageOnline.SiteID = Page.SiteID)\r\n" +
                "\t\t                        LEFT JOIN CheckLock ON (CheckLock.LockEntity = 'P' AND CheckLock.LockID = Page.ID)\r\n" +
                "                            WHERE\r\n" +
                "                                CheckLock.LockID IS NULL AND\r\n" +
                "                                (\r\n" +
                "                                    SiteOnline.SiteID IS NULL OR\r\n" +
                "                                    PageOnline.PageID IS NULL OR\r\n" +
                "                                    PageOnline.OnlineStatus = @onlineStatus OR\r\n" +
                "                                    PageOnline.DateLastCheck < @checkDate\r\n" +
                "                                )\r\n" +
                "                            LIMIT 10";

            paramObject.onlineStatus    = OnlineState.RequestTimedOut;
            // Example: a one-day window at 10:00 sets the cutoff to 10:00 the day before, so a
            // page last checked two days ago is selected. Pages checked within the last day are
            // skipped unless another condition matches.
            paramObject.checkDate       = DateTime.Now - spanWindow;

            using (var scopeInstance = _scopeConnection.EnterUpdate())
            {
                foreach (LinkURL result in DTOMacro.FetchAll<LinkURL>(scopeInstance, sql, paramObject))
                {
                    yield return result;
                }
            }
        }

        /// <summary>
        /// Returns the earliest DateLastCheck among PageOnline rows whose page is not locked. SQL
        /// MIN yields NULL when no such rows exist, and the nullable return type can carry that.
        /// </summary>
        public DateTime? GetOldestCheck()
        {
            const string sql =
                            "SELECT\r\n" +
                            "                                MIN(PageOnline.DateLastCheck)    as SiteID\r\n" +
                            "                            FROM PageOnline\r\n" +
                            "\t\t                        LEFT JOIN CheckLock ON (CheckLock.LockEntity = 'P' AND CheckLock.LockID = PageOnline.PageID)\r\n" +
                            "                            WHERE\r\n" +
                            "                                CheckLock.LockID IS NULL";

            using (var scopeInstance = _scopeConnection.EnterUpdate())
            {
                return DTOMacro.FetchSingle<DateTime?>(scopeInstance, sql);
            }
        }

        /// <summary>
        /// Locks one page by inserting a 'P' row keyed only by PageID. The queries match locks on
        /// Page.ID alone, so the lock hides every page with that ID whatever its site.
        /// </summary>
        public void SetCheckLock(ILinkID linkID)
        {
            using (var scopeInstance = _scopeConnection.EnterUpdate())
            {
                const string sql = "INSERT INTO CheckLock(LockEntity, LockID) Values('P', @linkID)";
                DTOMacro.Execute(scopeInstance, sql, new{ linkID = linkID.PageID });
            }
        }

        /// <summary>
        /// Locks several pages inside one scope, running one INSERT per element. The loop variable
        /// is typed LinkURL, so each element is cast and must actually be a LinkURL.
        /// </summary>
        public void SetCheckLock(IEnumerable<ILinkID> enumLinkIDs)
        {
            using (IScopeInstance scopeInstance = _scopeConnection.EnterUpdate())
            {
                const string    sql  = "INSERT INTO CheckLock(LockEntity, LockID) Values('P', @linkID)";
                foreach(LinkURL linkID in enumLinkIDs)
                    DTOMacro.Execute(scopeInstance, sql, new { linkID = linkID.PageID });
            }
        }

        /// <summary>
        /// Deletes the page's lock row so the selection queries can return the page again. Like the
        /// insert, it matches on PageID only.
        /// </summary>
        public void ResetCheckLock(ILinkID linkID)
        {
            const string sql = "DELETE FROM CheckLock WHERE LockEntity = 'P' AND LockID = @pageID";
            using (var scopeInstance = _scopeConnection.EnterUpdate())
            {
                DTOMacro.Execute(scopeInstance, sql, new { pageID = linkID.PageID });
            }
        }

        /// <summary>
        /// Returns every page joined to its site with no lock filter and no LIMIT. The empty
        /// ExpandoObject supplies no parameters because the query has none.
        /// </summary>
        public IEnumerable<LinkURL> GetAllLinks()
        {
            string sql;
            dynamic paramObject = new ExpandoObject();
            
            sql =
                "SELECT\r\n" +
                "                                Site.ID     as SiteID,\r\n" +
                "                                Site.Path   as SitePath,\r\n" +
                "                                Page.ID     as PageID,\r\n" +
                "                                Page.Path\tas PagePath\r\n" +
                "                            FROM Page\r\n" +
                "\t\t                        JOIN Site ON (Site.ID = Page.SiteID)";

            // The scope stays open for the whole enumeration, which here can be every row in Page.
            using (var scopeInstance = _scopeConnection.EnterUpdate())
            {
                foreach (LinkURL result in DTOMacro.FetchAll<LinkURL>(scopeInstance, sql, paramObject))
                {
                    yield return result;
                }
            }
        }

    }
}
