/*
 * Stores and loads links, each identified by a page ID and a site ID, together with the rating,
 * modification date, log, note, metadata and content rows attached to them. Every operation goes
 * through the one IScopeConnection passed to the constructor: most reads and SaveLink run inside
 * EnterLock, and writes run inside EnterUpdate. Single-row work uses the typed CRUD operators
 * taken once from CRUDOperatorCache. Bulk changes run raw SQL through DTOMacro, with the input
 * sent in batches from Partition(950). OpenLink and OpenCreateLink build a LinkEdit from the Page,
 * Site, PageOnline and SiteOnline rows, and SaveLink writes those four parts back.
 */
using WelmeLio.Core.Data.Model.Extensions;
using WelmeLio.Core.Data.Model.ModelDTO.Composite;
using WelmeLio.Core.Data.Persistance.CRM.Helper;
using WelmeLio.Core.Data.Persistance.CRM.Interface;
using WelmeLio.Core.Data.Persistance.CRM.Macro;
using WelmeLio.Core.Data.Schema;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using VelriTro.Storage.Contract.Constant;
using VelriTro.Storage.Contract.Interface.Common;
using VelriTro.Storage.Contract.Interface.Storage.Relation;
using VelriTro.Storage.Contract.Model.Composite;
using VelriTro.Storage.Contract.Model.Storage;
using VelriTro.Storage.Contract.Structure;
using VelriTro.Storage.Persistence.Helper;
using VelriTro.Storage.Persistence.Mapper;
using PageEntity = VelriTro.Storage.Persistence.Model.Table.PageEntity;
using SiteEntity = VelriTro.Storage.Persistence.Model.Table.SiteEntity;

namespace VelriTro.Storage.Persistence.Storage.Relation
{
    /// <summary>
    /// Only code in the same assembly can construct it, because the constructor is internal, so
    /// callers reach it through ILinkStorage.
    /// </summary>
    public class LinkStorage : ILinkStorage
    {
        //--------------------------------------------------
        // Storage Fields
        //--------------------------------------------------
        private readonly IScopeConnection _scopeConnection;
        /// <summary>
        /// Each operator is bound to a table entity and is fetched from the cache once, at
        /// construction, with the same scope connection, and is then reused by every method below.
        /// </summary>
        private readonly ICRUDOperator<PageEntity> _crudOpPage;
        private readonly ICRUDOperator<SiteEntity> _crudOpSite;
        /// <summary>
        /// The online, log, note, meta and content operators serve tables keyed by PageID, and the
        /// online tables are keyed by SiteID as well.
        /// </summary>
        private readonly ICRUDOperator<Model.Table.PageOnlineEntity> _crudOpPageOnline;
        private readonly ICRUDOperator<Model.Table.SiteOnlineEntity> _crudOpSiteOnline;
        private readonly ICRUDOperator<Model.Table.PageLogEntity> _crudOpPageLog;
        private readonly ICRUDOperator<Model.Table.PageNoteEntity> _crudOpPageNote;
        private readonly ICRUDOperator<Model.Table.OnlineMetaEntity> _crudOpOnlineMeta;
        private readonly ICRUDOperator<Model.Table.OnlineContentEntity> _crudOpOnlineContent;

        //--------------------------------------------------
        // Construction Methods
        //--------------------------------------------------
        internal LinkStorage(IScopeConnection scopeConnection)
        {
            // The connection is kept because each operator call below takes it as an argument.
            _scopeConnection = scopeConnection;
            _crudOpPage = CRUDOperatorCache.Operator<PageEntity>(_scopeConnection);
            _crudOpSite = CRUDOperatorCache.Operator<SiteEntity>(_scopeConnection);
            _crudOpPageOnline = CRUDOperatorCache.Operator<Model.Table.PageOnlineEntity>(_scopeConnection);
            _crudOpSiteOnline = CRUDOperatorCache.Operator<Model.Table.SiteOnlineEntity>(_scopeConnection);
            _crudOpPageLog = CRUDOperatorCache.Operator<Model.Table.PageLogEntity>(_scopeConnection);
            _crudOpPageNote = CRUDOperatorCache.Operator<Model.Table.PageNoteEntity>(_scopeConnection);
            _crudOpOnlineMeta = CRUDOperatorCache.Operator<Model.Table.OnlineMetaEntity>(_scopeConnection);
            _crudOpOnlineContent = CRUDOperatorCache.Operator<Model.Table.OnlineContentEntity>(_scopeConnection);
        }

        //--------------------------------------------------
        // Methods
        //--------------------------------------------------
        #region ILinkStorage Members

        public LinkEdit OpenLink(string strURL)
        { return ((ILinkStorage)this).OpenLink(new LinkURL(strURL)); }
        /// <summary>
        /// Returns null when the ID is null or no Page row matches both PageID and SiteID;
        /// otherwise returns a LinkEdit filled from the page, then the site and online rows that
        /// exist.
        /// </summary>
        public LinkEdit OpenLink(ILinkID linkUrl)
        {
            // A null ID returns before any lock is taken or query is run.
            if (linkUrl == null) return null;
            LinkEdit linkFetch = null;
            // All four reads happen inside one lock section, so the parts of the link are read
            // together.
            using (_scopeConnection.EnterLock())
            {
                // Fetch the page.
                PageEntity pageDTO = _crudOpPage
                    .FetchSingle(_scopeConnection, new { ID = linkUrl.PageID, linkUrl.SiteID });
                // If the page is found, then fetch the rest of the link.
                if (pageDTO != null)
                {
                    // Create the link object.
                    linkFetch = new LinkEdit(linkUrl);
                    // Update the page details.
                    LinkMapper.UpdateDTO(pageDTO, linkFetch.Page);
                }
                // Update the site details.
                if (linkFetch != null)
                {
                    // The Site row is looked up by the ID already on the LinkEdit's Site, and only
                    // once the page has been found. A missing site leaves the site part unfilled
                    // and is not an error.
                    SiteEntity siteDTO = _crudOpSite
                            .FetchSingle(_scopeConnection, new { linkFetch.Site.ID });
                    if (siteDTO != null)
                        LinkMapper.UpdateDTO(siteDTO, linkFetch.Site);
                    // Update the page online flags.
                    Model.Table.PageOnlineEntity pageOnlineDTO = _crudOpPageOnline
                        .FetchSingle(_scopeConnection, new
                        {
                            PageID = linkFetch.Page.ID,
                            SiteID = linkFetch.Site.ID
                        });
                    // EnsureOnline is called before PageOnline is written to, and only when a row
                    // exists. A link with neither online row never has it called, and SaveLink
                    // checks HasOnline before writing the online rows.
                    if (pageOnlineDTO != null)
                    {
                        linkFetch.EnsureOnline();
                        LinkMapper.UpdateDTO(pageOnlineDTO, linkFetch.PageOnline);
                    }
                    // Update the site online flags.
                    Model.Table.SiteOnlineEntity siteOnlineDTO = _crudOpSiteOnline
                        .FetchSingle(_scopeConnection, new
                        {
                            PageID = linkFetch.Page.ID,
                            SiteID = linkFetch.Site.ID
                        });
                    // The SiteOnline row is keyed by both PageID and SiteID, like PageOnline, and
                    // EnsureOnline is called again before SiteOnline is filled.
                    if (siteOnlineDTO != null)
                    {
                        linkFetch.EnsureOnline();
                        LinkMapper.UpdateDTO(siteOnlineDTO, linkFetch.SiteOnline);
                    }
                }
            }
            // Null here means either a null ID or a missing Page row.
            return linkFetch;
        }

        /// <summary>
        /// The string is wrapped in a LinkURL and the call is routed through the interface to the
        /// ILinkID overload.
        /// </summary>
        public LinkEdit OpenCreateLink(string strURL, out bool linkCreated)
        { return ((ILinkStorage)this).OpenCreateLink(new LinkURL(strURL), out linkCreated); }
        /// <summary>
        /// Unlike OpenLink, this returns a LinkEdit for any non-null ID. linkCreated is true when
        /// no Page row matched. Nothing is written to the database here, so a created link exists
        /// only in memory until SaveLink stores it.
        /// </summary>
        public LinkEdit OpenCreateLink(ILinkID linkUrl, out bool linkCreated)
        {
            // A null ID sets linkCreated to false, because a method must assign its out parameter
            // on every path, and returns null.
            if (linkUrl == null) { linkCreated = false; return null; }
            // The LinkEdit is made before any query, so it is returned even when no row is found.
            LinkEdit linkFetch = new LinkEdit(linkUrl);
            using (_scopeConnection.EnterLock())
            {
                // Fetch the page.
                PageEntity pageDTO = _crudOpPage
                    .FetchSingle(_scopeConnection, new { ID = linkUrl.PageID, linkUrl.SiteID });
                // If the page is found, then fetch the rest of the link.
                if (pageDTO != null)
                {
                    // Update the page details.
                    LinkMapper.UpdateDTO(pageDTO, linkFetch.Page);
                    // An existing Page row means the link was opened, not created.
                    linkCreated = false;
                }
                else
                {
                    // For a new link the page part keeps whatever the LinkEdit constructor gave
                    // it, because no page row was mapped onto it.
                    linkCreated = true;
                }
                // Update the site details.
                SiteEntity siteDTO = _crudOpSite
                        .FetchSingle(_scopeConnection, new { ID = linkUrl.SiteID });
                // The site and online lookups below run whether or not the page was found. A new
                // page on a known site still gets that site's details, and the lookups use
                // linkUrl's IDs directly.
                if (siteDTO != null)
                    LinkMapper.UpdateDTO(siteDTO, linkFetch.Site);
                // Update the page online flags.
                Model.Table.PageOnlineEntity pageOnlineDTO = _crudOpPageOnline
                    .FetchSingle(_scopeConnection, new {
                        linkUrl.PageID,
                        linkUrl.SiteID});
                // Online flags are loaded only when a row exists, and EnsureOnline comes before
                // mapping, as in OpenLink.
                if (pageOnlineDTO != null)
                {
                    linkFetch.EnsureOnline();
                    LinkMapper.UpdateDTO(pageOnlineDTO, linkFetch.PageOnline);
                }
                // Update the site online flags.
                Model.Table.SiteOnlineEntity siteOnlineDTO = _crudOpSiteOnline
                    .FetchSingle(_scopeConnection, new
                    {
                        linkUrl.PageID,
                        linkUrl.SiteID
                    });
                // A SiteOnline row can exist for a page that has no Page row, and such a row still
                // marks the new link as online.
                if (siteOnlineDTO != null)
                {
                    linkFetch.EnsureOnline();
                    LinkMapper.UpdateDTO(siteOnlineDTO, linkFetch.SiteOnline);
                }
            }
            return linkFetch;
        }

        /// <summary>
        /// Writes the link back in a fixed order: site, page, then the two online rows. The page
        /// factory uses the saved site entity, and the PageOnline factory uses the saved page
        /// entity, so this order must be kept. Each FetchUpdate gets the row key, a factory built
        /// from the link, an optional NeedsUpdate check, an updater that maps the link onto the
        /// entity, and true.
        /// </summary>
        public void SaveLink(LinkEdit linkSave)
        {
            // The whole save runs inside one EnterLock section rather than EnterUpdate.
            using (_scopeConnection.EnterLock())
            {
                // Fetch the main site.
                var siteDTO = _crudOpSite.FetchUpdate(_scopeConnection,
                    new { linkSave.Site.ID },
                    () => LinkMapper.CreateSite(linkSave.Site.ID, linkSave.Site.Path),
                    dto => LinkCompare.NeedsUpdate(linkSave.Site, dto),
                    dto =>
                    {
                        // The site's values are copied onto the entity through LinkMapper.
                        LinkMapper.UpdateEntity(linkSave.Site, dto);
                    },
                    true);
                // Fetch the main page.
                var pageDTO = _crudOpPage.FetchUpdate(_scopeConnection,
                    new { linkSave.Page.ID, SiteID = linkSave.Site.ID },
                    () => LinkMapper.CreatePage(siteDTO, linkSave.Page.ID, linkSave.Page.Path),
                    dto => LinkCompare.NeedsUpdate(linkSave.Page, dto),
                    dto =>
                    {
                        // The page key includes the site ID, and the page factory is given
                        // siteDTO, the entity returned by the site call above.
                        LinkMapper.UpdateEntity(linkSave.Page, dto);
                    },
                    true);
                // If the link has an online state, then
                // save the online state.
                if (linkSave.HasOnline())
                {
                    // Fetch the SiteOnline entity.
                    _crudOpSiteOnline.FetchUpdate(_scopeConnection,
                        new { PageID = linkSave.Page.ID, SiteID = linkSave.Site.ID },
                        () => LinkMapper.CreateSiteOnline(siteDTO, linkSave.Page.ID),
                        dto => LinkCompare.NeedsUpdate(linkSave.SiteOnline, dto),
                        dto =>
                        {
                            // The SiteOnline factory takes siteDTO and the page ID, so this row is
                            // tied to the site entity saved first.
                            LinkMapper.UpdateEntity(linkSave.SiteOnline, dto);
                        },
                        true);
                    // Fetch the PageOnline entity.
                    _crudOpPageOnline.FetchUpdate(_scopeConnection,
                        new { PageID = linkSave.Page.ID, SiteID = linkSave.Site.ID },
                        () => LinkMapper.CreatePageOnline(pageDTO),
                        dto =>
                        {
                            // This call passes no NeedsUpdate check, unlike the three above, and
                            // its factory builds the row from pageDTO.
                            LinkMapper.UpdateEntity(linkSave.PageOnline, dto);
                        },
                        true);
                }
            }
        }

        /// <summary>
        /// Only the Page row matching both IDs is deleted. The Site row and the log, note, meta,
        /// online and content rows keyed by the page are not touched here, and no lock or update
        /// scope is entered.
        /// </summary>
        public void DeleteLink(ILinkID linkID)
        {
            // Delete the page.
            _crudOpPage.DeleteWhere(_scopeConnection,
                new { ID = linkID.PageID, linkID.SiteID });
        }

        /// <summary>
        /// Sets one page's rating, matched by both PageID and SiteID, and stamps DateModified with
        /// local DateTime.Now. A null rating stores NULL. The anonymous object's property names,
        /// Rateing and LastModified, must match the @ placeholders exactly.
        /// </summary>
        public void UpdateLinkPageRating(ILinkID linkUrl, int? intRating)
        {
            // Prepare the query.
            const string strFetchPageSQL = @"UPDATE Page SET
                                Rating          = @Rateing,
                                DateModified    = @LastModified
                            WHERE
                                ID = @PageID AND SiteID = @SiteID";
            // Populate the WHERE parameters.
            var whereParams = new
            {
                Rateing = intRating,
                LastModified = DateTime.Now,
                linkUrl.PageID,
                linkUrl.SiteID
            };

            // Execute the query.
            using (IScopeInstance scopeInstance = _scopeConnection.EnterUpdate())
            {
                // Execute the query.
                DTOMacro.Execute(scopeInstance, strFetchPageSQL, whereParams);
            }
        }
        /// <summary>
        /// Batch form: each batch runs one UPDATE whose IN list holds that batch's page IDs. Rows
        /// are matched by page ID alone, so the links' site IDs play no part. DateTime.Now is read
        /// again for every batch, so batches can get slightly different timestamps.
        /// </summary>
        public void UpdateLinkPageRating(IEnumerable<ILinkID> enumLinks, int? intRating)
        {
            // Prepare the query.
            const string strFetchPageSQL = @"UPDATE Page SET
                                Rating          = @Rateing,
                                DateModified    = @LastModified
                            WHERE
                                ID IN @PageIDs";
            // Execute the query.
            using (IScopeInstance scopeInstance = _scopeConnection.EnterUpdate())
            {
                // Process the links in batches.
                foreach (IEnumerable<ILinkID> enumBatch in enumLinks
                    .Partition(950))
                {
                    // Populate the WHERE parameters.
                    var whereParams = new
                    {
                        Rateing = intRating,
                        LastModified = DateTime.Now,
                        PageIDs = enumBatch
                            .Select(p => p.PageID)
                    };

                    // Execute the query.
                    DTOMacro.Execute(scopeInstance, strFetchPageSQL, whereParams);
                }
            }
        }

        /// <summary>
        /// Rates the site alone, matched by SiteID only. Page ratings are left unchanged.
        /// </summary>
        public void UpdateLinkSiteRating(ILinkID linkUrl, int? intRating)
        {
            // Prepare the query.
            const string strFetchPageSQL = @"UPDATE Site SET
                                Rating          = @Rateing,
                                DateModified    = @LastModified
                            WHERE
                                ID = @SiteID";
            // Populate the WHERE parameters.
            var whereParams = new
            {
                Rateing = intRating,
                LastModified = DateTime.Now,
                linkUrl.SiteID
            };

            // Execute the query.
            using (IScopeInstance scopeInstance = _scopeConnection.EnterUpdate())
            {
                // Execute the query.
                DTOMacro.Execute(scopeInstance, strFetchPageSQL, whereParams);
            }
        }
        /// <summary>
        /// Each batch's IN list is built from the links' site IDs. Links that share a site repeat
        /// that ID, and the repeat has no extra effect in an IN list.
        /// </summary>
        public void UpdateLinkSiteRating(IEnumerable<ILinkID> enumLinks, int? intRating)
        {
            // Prepare the query.
            const string strFetchPageSQL = @"UPDATE Site SET
                                Rating          = @Rateing,
                                DateModified    = @LastModified
                            WHERE
                                ID IN @SiteIDs";
            // Execute the query.
            using (IScopeInstance scopeInstance = _scopeConnection.EnterUpdate())
            {
                // Process the links in batches.
                foreach (IEnumerable<ILinkID> enumBatch in enumLinks
                    .Partition(950))
                {
                    // Populate the WHERE parameters.
                    var whereParams = new
                    {
                        Rateing = intRating,
                        LastModified = DateTime.Now,
                        SiteIDs = enumBatch
                            .Select(p => p.SiteID)
                    };

                    // Execute the query.
                    DTOMacro.Execute(scopeInstance, strFetchPageSQL, whereParams);
                }
            }
        }

        /// <summary>
        /// Touches only DateModified on the pages in each batch and leaves the ratings alone. The
        /// timestamp is taken per batch.
        /// </summary>
        public void UpdateLinksModified(IEnumerable<ILinkID> enumLinks)
        {
            // Prepare the query.
            const string strFetchPageSQL = @"UPDATE Page SET
                                DateModified    = @LastModified
                            WHERE
                                ID IN @PageIDs";
            // Execute the query.
            using (IScopeInstance scopeInstance = _scopeConnection.EnterUpdate())
            {
                // Process the links in batches.
                foreach (IEnumerable<ILinkID> enumBatch in enumLinks
                    .Partition(950))
                {
                    // Populate the WHERE parameters.
                    var whereParams = new
                    {
                        LastModified = DateTime.Now,
                        PageIDs = enumBatch
                            .Select(p => p.PageID)
                    };

                    // Execute the query.
                    DTOMacro.Execute(scopeInstance, strFetchPageSQL, whereParams);
                }
            }
        }
        /// <summary>
        /// The batches here hold tags, not pages. Each statement touches every page linked to the
        /// batch's tags through TagPage, so one statement can update many more than 950 pages, and
        /// a page in several tags is updated once per statement that reaches it.
        /// </summary>
        public void UpdateLinksModified(IEnumerable<Tag> enumTags)
        {
            // Prepare the query.
            const string strFetchPageSQL = @"UPDATE Page SET
                                DateModified    = @LastModified
                            WHERE
                                ID IN (SELECT PageID FROM TagPage WHERE TagID IN @tagIDs)";
            // Execute the query.
            using (IScopeInstance scopeInstance = _scopeConnection.EnterUpdate())
            {
                // Process the tags in batches.
                foreach (IEnumerable<Tag> enumBatch in enumTags
                    .Partition(950))
                {
                    // Populate the WHERE parameters.
                    var whereParams = new
                    {
                        LastModified = DateTime.Now,
                        tagIDs = enumBatch.Select(p => p.ID)
                    };

                    // Execute the query.
                    DTOMacro.Execute(scopeInstance, strFetchPageSQL, whereParams);
                }
            }
        }

        /// <summary>
        /// Same shape as the tag overload, with pages found through FolderPage for each batch of
        /// folder IDs.
        /// </summary>
        public void UpdateLinksModified(IEnumerable<Folder> enumFolders)
        {
            // Prepare the query.
            const string strFetchPageSQL = @"UPDATE Page SET
                                DateModified    = @LastModified
                            WHERE
                                ID IN (SELECT PageID FROM FolderPage WHERE FolderID IN @folderIDs)";
            // Execute the query.
            using (IScopeInstance scopeInstance = _scopeConnection.EnterUpdate())
            {
                // Process the folders in batches.
                foreach (IEnumerable<Folder> enumBatch in enumFolders
                    .Partition(950))
                {
                    // Populate the WHERE parameters.
                    var whereParams = new
                    {
                        LastModified = DateTime.Now,
                        folderIDs = enumBatch.Select(p => p.ID)
                    };

                    // Execute the query.
                    DTOMacro.Execute(scopeInstance, strFetchPageSQL, whereParams);
                }
            }
        }

        /// <summary>
        /// Reads the newest DateModified for the one page and site given, and turns it into a
        /// change ID through ChangeDTOC.GetCheck. It is a read, yet it runs inside EnterUpdate.
        /// </summary>
        public long? FetchLastChangeID(ILinkID linkUrl)
        {
            // Prepare the query.
            using (IScopeInstance scopeInstance = _scopeConnection.EnterUpdate())
            {
                // MakeFetchQuery prefixes these columns with SELECT and appends the Page/Site FROM
                // and WHERE clause. LastDeleted is always NULL in this query.
                string strFetchPageSQL = MakeFetchQuery(@"MAX(Page.DateModified) AS LastModified,
	                                            NULL AS LastDeleted");
                // Populate the WHERE parameters.
                dynamic whereParams = new System.Dynamic.ExpandoObject();
                // The expando gets PageID and SiteID properties, which match the @PageID and
                // @SiteID placeholders in the scope query.
                AddWHEREParams(whereParams, linkUrl);
                // Execute the query and return the change DTO.
                ChangeDTOC changeSlip = DTOMacro.FetchSingle<ChangeDTOC>(scopeInstance,
                    strFetchPageSQL, whereParams);
                // The fetched ChangeDTOC is used without a null check, and GetCheck gives the
                // returned long?.
                return changeSlip.GetCheck();
            }
        }

        /// <summary>
        /// Counts pages that sit in at least one folder or tag, with each Page row counted once for
        /// each Site row its join matches. A page in both a folder and a tag still counts once,
        /// because the OR sits inside a single row's WHERE.
        /// </summary>
        public int? FetchCount()
        {
            // Prepare the query.
            using (IScopeInstance scopeInstance = _scopeConnection.EnterUpdate())
            {
                // The inner join with Site drops pages whose SiteID has no Site row, so those
                // pages are not counted.
                const string strFetchPageSQL =
                        @"SELECT COUNT(Page.ID)
                          FROM Page JOIN Site ON (Site.ID = Page.SiteID)
                          WHERE 
                            (
                                Page.ID IN (SELECT PageID FROM FolderPage) OR
                                Page.ID IN (SELECT PageID FROM TagPage)
                            )";
                // Execute the query and return the count.
                return DTOMacro.FetchSingle<int?>(scopeInstance, strFetchPageSQL);
            }
        }

        /// <summary>
        /// Returns the page's log entries, newest first by DateCreated. Only PageID is used in the
        /// filter, and each row is mapped with the caller's link ID.
        /// </summary>
        public List<PageLog> FetchLog(ILinkID linkUrl)
        {
            List<PageLog> enumLog = null;
            using (_scopeConnection.EnterLock())
            {
                // The operator's own SELECT text is extended with a WHERE and an ORDER BY, so the
                // column list stays the same as the operator's other fetches.
                string strSQL = _crudOpPageLog.SelectStatement + @"
                        WHERE
                        PageID = @PageID
                        ORDER BY DateCreated DESC";
                // ToList runs the query while the lock is still held, so no enumeration happens
                // after the lock is released.
                enumLog = _crudOpPageLog
                    .FetchWhere(_scopeConnection, strSQL, new { PageID = linkUrl.PageID })
                    .Select(log => OnlineMapper.ToDTO(linkUrl, log))
                    .ToList();
            }
            return enumLog;
        }

        /// <summary>
        /// Null, empty or whitespace-only entries are dropped without error, and nothing is written
        /// for them.
        /// </summary>
        public void AddLog(ILinkID linkUrl, LinkLogType logType, string strEntry)
        {
            // Don't create empty log entries.
            if (string.IsNullOrWhiteSpace(strEntry)) return;
            using (_scopeConnection.EnterUpdate())
            {
                // The log row is built from the page ID, type and text alone, and the site ID is
                // not stored.
                _crudOpPageLog.Insert(_scopeConnection,
                    OnlineMapper.CreateLog(linkUrl.PageID, logType, strEntry));
            }
        }

        /// <summary>
        /// Writes the same entry text and type to every link. One Insert call is made per batch,
        /// with that batch's entities, and a blank entry writes nothing for any link.
        /// </summary>
        public void AddLog(IEnumerable<ILinkID> enumLinks, LinkLogType logType, string strEntry)
        {
            // Don't create empty log entries.
            if (string.IsNullOrWhiteSpace(strEntry)) return;
            using (_scopeConnection.EnterUpdate())
            {
                // Add each link in the batch.
                foreach (IEnumerable<ILinkID> enumBatch in enumLinks
                    .Partition(950))
                    _crudOpPageLog.Insert(_scopeConnection, 
                        enumBatch
                            .Select(link => OnlineMapper
                                .CreateLog(link.PageID, logType, strEntry)));
            }
        }

        /// <summary>
        /// Deletes the log rows whose page is in the batch and whose EntryType is one of logTypes.
        /// The whole logTypes sequence is sent again with every batch.
        /// </summary>
        public void ClearLog(IEnumerable<ILinkID> enumLinks, IEnumerable<LinkLogType> logTypes)
        {
            // Execute the query.
            using (IScopeInstance scopeInstance = _scopeConnection.EnterUpdate())
            {
                // Prepare the query.
                const string strDeleteMetaSQL = "DELETE FROM PageLog WHERE PageID IN @pageIDList AND EntryType IN @logTypeList";
                // Delete the log entries for each link ID in the batch.
                foreach (IEnumerable<ILinkID> enumBatch in enumLinks
                    .Partition(950))
                    DTOMacro.Execute(scopeInstance, strDeleteMetaSQL, 
                        new
                        {
                            pageIDList = enumBatch.Select(p => p.PageID),
                            logTypeList = logTypes
                        });
            }
        }

        /// <summary>
        /// Empties the PageLog table for all pages.
        /// </summary>
        public void ClearAllLogs()
        {
            // Execute the query.
            using (IScopeInstance scopeInstance = _scopeConnection.EnterUpdate())
            {
                // Prepare the query.
                const string strDeleteMetaSQL = "DELETE FROM PageLog";
                // Delete all log entries.
                DTOMacro.Execute(scopeInstance, strDeleteMetaSQL);
            }
        }

        /// <summary>
        /// Looks up the note by PageID only. When no row exists, the null entity is still passed to
        /// OnlineMapper.ToDTO together with the link ID.
        /// </summary>
        public PageNote FetchNote(ILinkID linkUrl)
        {
            using (_scopeConnection.EnterLock())
            {
                Model.Table.PageNoteEntity noteFetch = _crudOpPageNote
                    .FetchSingle(_scopeConnection, new { linkUrl.PageID });
                return OnlineMapper.ToDTO(linkUrl, noteFetch);
            }
        }

        /// <summary>
        /// With secretOnly true, only notes whose NoteSecret is not NULL are returned. The update
        /// methods below store an empty secret as NULL, so for rows written through them this means
        /// a non-empty secret.
        /// </summary>
        public List<PageNote> FetchNotes(bool secretOnly)
        {
            List<PageNote> enumNotes = null;
            using (_scopeConnection.EnterLock())
            {
                // Fetch the notes as a list.
                string strWHERESQL = secretOnly ?
                    _crudOpPageNote.SelectStatement + @"
                            WHERE NoteSecret IS NOT NULL" :
                    _crudOpPageNote.SelectStatement;
                // The notes are mapped without a link ID, because this overload of ToDTO takes
                // only the entity.
                enumNotes = _crudOpPageNote
                    .FetchWhere(_scopeConnection, strWHERESQL)
                    .Select(note => OnlineMapper.ToDTO(note))
                    .ToList();
            }
            return enumNotes;
        }

        /// <summary>
        /// Upserts the note row for the page. Empty text and empty or null secrets are stored as
        /// NULL. The row is kept even when both end up NULL.
        /// </summary>
        public void UpdateNote(PageNote linkUpdate)
        {
            using (_scopeConnection.EnterUpdate())
            {
                _crudOpPageNote.FetchUpdate(_scopeConnection,
                    new { linkUpdate.PageID },
                    () => OnlineMapper.CreateNote(linkUpdate.PageID),
                    dto =>
                    {
                        // An empty string is stored as NULL, so a note of "" and a missing note
                        // look the same when read back.
                        dto.Note = string.IsNullOrEmpty(linkUpdate.Note) ? null : linkUpdate.Note;
                        // A zero-length secret array becomes NULL, which keeps the IS NOT NULL
                        // filter in FetchNotes from matching it.
                        dto.NoteSecret = (linkUpdate.NoteSecret == null || linkUpdate.NoteSecret.Length == 0) ? null : linkUpdate.NoteSecret;
                    },
                    true);
            }
        }

        /// <summary>
        /// Same rules as the PageNote overload, applied to a LinkNote.
        /// </summary>
        public void UpdateNote(LinkNote linkUpdate)
        {
            using (_scopeConnection.EnterUpdate())
            {
                _crudOpPageNote.FetchUpdate(_scopeConnection,
                    new { linkUpdate.PageID },
                    () => OnlineMapper.CreateNote(linkUpdate.PageID),
                    dto =>
                    {
                        dto.Note = string.IsNullOrEmpty(linkUpdate.Note) ? null : linkUpdate.Note;
                        dto.NoteSecret = (linkUpdate.NoteSecret == null || linkUpdate.NoteSecret.Length == 0) ? null : linkUpdate.NoteSecret;
                    },
                    true);
            }
        }

        /// <summary>
        /// Changes only the note text. NoteSecret on an existing row is left as it was.
        /// </summary>
        public void UpdateNote(ILinkID linkUrl, string strNote)
        {
            using (_scopeConnection.EnterUpdate())
            {
                _crudOpPageNote.FetchUpdate(_scopeConnection,
                    new { linkUrl.PageID },
                    () => OnlineMapper.CreateNote(linkUrl.PageID),
                    dto =>
                    {
                        dto.Note = string.IsNullOrEmpty(strNote) ? null : strNote;
                    },
                    true);
            }
        }

        /// <summary>
        /// Changes only the secret, and an empty array is stored as NULL. Note text on an existing
        /// row is left as it was.
        /// </summary>
        public void UpdateNoteSecret(ILinkID linkUrl, byte[] noteSecret)
        {
            // The normalisation happens before the update, so the closure below captures the
            // adjusted value.
            if (noteSecret != null && noteSecret.Length == 0) noteSecret = null;
            using (_scopeConnection.EnterUpdate())
            {
                _crudOpPageNote.FetchUpdate(_scopeConnection,
                    new { linkUrl.PageID },
                    () => OnlineMapper.CreateNote(linkUrl.PageID),
                    dto =>
                    {
                        dto.NoteSecret = noteSecret;
                    },
                    true);
            }
        }

        /// <summary>
        /// Clears the secret on every note but keeps the rows and their note text.
        /// </summary>
        public void DeleteAllNotesSecret()
        {
            // Execute the query.
            using (IScopeInstance scopeInstance = _scopeConnection.EnterUpdate())
            {
                // Prepare the query.
                const string strUpdateMetaSQL = @"UPDATE PageNote SET NoteSecret = NULL";
                // Clear the secret part of all notes.
                DTOMacro.Execute(scopeInstance, strUpdateMetaSQL);
            }
        }

        /// <summary>
        /// Returns all metadata for the page, ordered by MetaID and then Item, so the entries of
        /// one MetaID come together in item order.
        /// </summary>
        public List<OnlineMeta> FetchMeta(ILinkID linkUrl)
        {
            List<OnlineMeta> enumMeta = null;
            using (_scopeConnection.EnterLock())
            {
                // Fetch the metadata as an enumerable list.
                string strSQL = _crudOpOnlineMeta.SelectStatement + @"
                        WHERE
                            PageID = @pageID
                        ORDER BY MetaID, Item";
                enumMeta = _crudOpOnlineMeta
                    .FetchWhere(_scopeConnection, strSQL, new { pageID = linkUrl.PageID })
                    .Select(meta => OnlineMapper.ToDTO(linkUrl, meta))
                    .ToList();
            }
            return enumMeta;
        }

        /// <summary>
        /// Same query narrowed to one MetaID, so the ordering in effect sorts by Item alone.
        /// </summary>
        public List<OnlineMeta> FetchMeta(ILinkID linkUrl, string metaID)
        {
            List<OnlineMeta> enumMeta = null;
            using (_scopeConnection.EnterLock())
            {
                // Fetch the metadata as an enumerable list.
                string strSQL = _crudOpOnlineMeta.SelectStatement + @"
                        WHERE
                            PageID = @pageID AND
                            MetaID = @metaID
                        ORDER BY MetaID, Item";
                enumMeta = _crudOpOnlineMeta
                    .FetchWhere(_scopeConnection, strSQL,
                        new { pageID = linkUrl.PageID, metaID })
                    .Select(meta => OnlineMapper.ToDTO(linkUrl, meta))
                    .ToList();
            }
            return enumMeta;
        }

        /// <summary>
        /// Each entry is keyed by page, MetaID and Item. An empty Value deletes that row, and any
        /// other value inserts or updates it. For example, ("title", 0, "A") is stored and
        /// ("title", 1, "") removes item 1. Every entry is handled inside one update scope, and a
        /// null sequence throws when foreach starts.
        /// </summary>
        public void AddMeta(ILinkID linkUrl, IEnumerable<OnlineMeta> enumMeta)
        {
            using (_scopeConnection.EnterUpdate())
            {
                foreach (OnlineMeta metaEntry in enumMeta)
                {
                    // Deleting a key with no row is allowed and changes nothing.
                    if (string.IsNullOrEmpty(metaEntry.Value))
                    {
                        _crudOpOnlineMeta.DeleteWhere(_scopeConnection,
                            new { PageID = linkUrl.PageID, metaEntry.MetaID, metaEntry.Item });
                    }
                    else
                    {
                        _crudOpOnlineMeta.FetchUpdate(_scopeConnection,
                            new { PageID = linkUrl.PageID, metaEntry.MetaID, metaEntry.Item },
                            () => OnlineMapper.CreateMeta(linkUrl.PageID, metaEntry.MetaID, metaEntry.Item),
                            dto =>
                            {
                                OnlineMapper.UpdateEntity(metaEntry, dto);
                            },
                            true);
                    }
                }
            }
        }

        /// <summary>
        /// Removes every metadata row for one page.
        /// </summary>
        public void ClearMeta(ILinkID linkUrl)
        {
            // Execute the query.
            using (IScopeInstance scopeInstance = _scopeConnection.EnterUpdate())
            {
                // Prepare the query.
                const string strDeleteMetaSQL = "DELETE FROM OnlineMeta WHERE PageID = @pageID";
                // Delete metadata for the link ID.
                DTOMacro.Execute(scopeInstance, strDeleteMetaSQL, new { pageID = linkUrl.PageID });
            }
        }

        /// <summary>
        /// Removes the metadata of each batch's pages with one DELETE per batch.
        /// </summary>
        public void ClearMeta(IEnumerable<ILinkID> enumLinks)
        {
            // Execute the query.
            using (IScopeInstance scopeInstance = _scopeConnection.EnterUpdate())
            {
                // Prepare the query.
                const string strDeleteMetaSQL = "DELETE FROM OnlineMeta WHERE PageID IN @pageIDList";
                // Delete metadata for each link ID in the batch.
                foreach (IEnumerable<ILinkID> enumBatch in enumLinks
                    .Partition(950))
                    DTOMacro.Execute(scopeInstance, strDeleteMetaSQL,
                        new { pageIDList = enumBatch.Select(p => p.PageID) });
            }
        }

        /// <summary>
        /// Empties the OnlineMeta table for all pages.
        /// </summary>
        public void DeleteAllMeta()
        {
            // Execute the query.
            using (IScopeInstance scopeInstance = _scopeConnection.EnterUpdate())
            {
                // Prepare the query.
                const string strDeleteMetaSQL = "DELETE FROM OnlineMeta";
                // Delete all metadata.
                DTOMacro.Execute(scopeInstance, strDeleteMetaSQL);
            }
        }

        /// <summary>
        /// Looks up the content row by page ID and content type, so a page holds at most one row
        /// per type through these methods. A missing row is still passed to ToDTO.
        /// </summary>
        public OnlineContent FetchContent(ILinkID linkUrl, LinkContentType contentType)
        {
            using (_scopeConnection.EnterLock())
            {
                Model.Table.OnlineContentEntity contentFetch = _crudOpOnlineContent
                    .FetchSingle(_scopeConnection, new { PageID = linkUrl.PageID, ContentType = contentType });
                return OnlineMapper.ToDTO(linkUrl, contentFetch);
            }
        }

        /// <summary>
        /// A null or empty string deletes the row for that type, and any other string is stored as
        /// the bytes returned by StringToGzipByteArray.
        /// </summary>
        public void UpdateContent(ILinkID linkUrl, string strContent,
            LinkContentType contentType)
        {
            using (_scopeConnection.EnterUpdate())
            {
                if (string.IsNullOrEmpty(strContent))
                {
                    _crudOpOnlineContent.DeleteWhere(_scopeConnection,
                        new { PageID = linkUrl.PageID, ContentType = contentType });
                }
                else
                {
                    _crudOpOnlineContent.FetchUpdate(_scopeConnection,
                        new { PageID = linkUrl.PageID, ContentType = contentType },
                        () => OnlineMapper.CreateContent(linkUrl.PageID),
                        dto =>
                        {
                            // The type is set in the updater, because CreateContent is given only
                            // the page ID, and a new row would otherwise lack it.
                            dto.ContentType = contentType;
                            dto.ContentHTML = strContent.StringToGzipByteArray();
                        },
                        true);
                }
            }
        }

        /// <summary>
        /// Empties the OnlineContent table for all pages and types.
        /// </summary>
        public void DeleteAllContent()
        {
            // Execute the query.
            using (IScopeInstance scopeInstance = _scopeConnection.EnterUpdate())
            {
                // Prepare the query.
                const string strUpdateMetaSQL = @"DELETE FROM OnlineContent";
                // Delete all content.
                DTOMacro.Execute(scopeInstance, strUpdateMetaSQL);
            }
        }

        //--------------------------------------------------
        // Helper Methods
        //--------------------------------------------------
        private string MakeFetchQuery(string strItems)
        {
            // Prepare the query.
            var strFetchPageSQLSB = new StringBuilder();
            // The query is built from three lines: SELECT, the caller's column list, and the
            // shared FROM/WHERE text. The columns therefore must not carry their own FROM.
            strFetchPageSQLSB.AppendLine("SELECT");
            strFetchPageSQLSB.AppendLine(strItems);
            strFetchPageSQLSB.AppendLine(GetScopeSourceQuery());
            return strFetchPageSQLSB.ToString();
        }

        private string GetScopeSourceQuery()
        {
            // The inner join on Site needs a Site row to exist, while the two LEFT JOINs keep the
            // page row when its online rows are missing. The WHERE needs @PageID and @SiteID
            // parameters.
            var strScopeSQLSB = new StringBuilder();
            strScopeSQLSB.AppendLine(@"FROM Page
		                            JOIN Site ON (Site.ID = Page.SiteID)
                                    LEFT JOIN SiteOnline ON (SiteOnline.PageID = Page.ID AND SiteOnline.SiteID = Site.ID)
		                            LEFT JOIN PageOnline ON (PageOnline.PageID = Page.ID AND PageOnline.SiteID = Page.SiteID)
                                WHERE
                                    Page.ID = @PageID AND Site.ID = @SiteID");
            return strScopeSQLSB.ToString();
        }

        private void AddWHEREParams(dynamic dynParams, ILinkID linkUrl)
        {
            // Properties are added to the expando at run time, and their names must match the
            // placeholders in GetScopeSourceQuery.
            dynParams.PageID = linkUrl.PageID;
            dynParams.SiteID = linkUrl.SiteID;
        }

        #endregion
    }
}
