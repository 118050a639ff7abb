/*
 * Reads and deletes stored online content for a set of pages identified by PageID. Both public
 * methods open an update scope, split the incoming IDs with CollectionHelper.Partition at a size
 * of 950 and run one statement per group, binding the group's PageIDs to @pageIDList. Deletion
 * then passes every link to PageStorageOperations.UpdateLinkPagesModified in the same scope.
 */
using WelmeLio.Core.Data.Persistance.CRM.Interface;
using WelmeLio.Core.Data.Persistance.CRM.Macro;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using VelriTro.Storage.Contract.Interface.Common;
using VelriTro.Storage.Contract.Interface.Storage.Batch;
using VelriTro.Storage.Contract.Model.Composite;
using VelriTro.Storage.Persistence.Helper;
using VelriTro.Storage.Persistence.Mapper;
using VelriTro.Storage.Persistence.Macro;

namespace VelriTro.Storage.Persistence.Storage.Batch
{
    public class LinkListContentStorage : ILinkListContentStorage
    {
        private readonly IScopeConnection _scopeConnection;

        /// <summary>
        /// Internal, so instances are created only from within this assembly; each call opens its
        /// own scope from the kept connection.
        /// </summary>
        internal LinkListContentStorage(IScopeConnection scopeConnection)
        {
            _scopeConnection = scopeConnection;
        }

        protected IScopeConnection Connection
        {
            get { return _scopeConnection; }
        }

        /// <summary>
        /// Iterator method: nothing runs and no scope is opened until the caller starts
        /// enumerating, and the scope is disposed when enumeration finishes or the enumerator is
        /// disposed.
        /// </summary>
        public IEnumerable<LinkContent> FetchItems(IEnumerable<ILinkIDEquate> enumLinks)
        {
            using (IScopeInstance scope = _scopeConnection.EnterUpdate())
            {
                string strQuery = MakeDTOFetchQuery();

                foreach (IEnumerable<ILinkIDEquate> enLinks in CollectionHelper.Partition(enumLinks, 950))
                {
                    dynamic dParams = MakeWHEREParams(enLinks);

                    foreach (dynamic dItemOlcResults in DTOMacro.FetchAll<VelriTro.Storage.Persistence.Model.View.LinkContentConstruct>(scope, strQuery, dParams))
                    {
                        // Each row is mapped and yielded immediately, so the caller sees results
                        // from the first group before later groups are queried.
                        yield return LinkViewMapper.ToDTO((VelriTro.Storage.Persistence.Model.View.LinkContentConstruct)dItemOlcResults);
                    }
                }
            }
        }

        public void DeleteItems(IEnumerable<ILinkIDEquate> enumLinks)
        {
            using (IScopeInstance scope = _scopeConnection.EnterUpdate())
            {
                string strQuery = "DELETE FROM OnlineContent WHERE PageID IN @pageIDList";

                foreach (IEnumerable<ILinkIDEquate> enLinks in CollectionHelper.Partition(enumLinks, 950))
                {
                    DTOMacro.Execute(scope, strQuery,
                        new
                        {
                            pageIDList = enLinks.Select(p => p.PageID),
                        });
                }

                // Runs only after every group has been deleted, and receives the full,
                // unpartitioned sequence of links.
                PageStorageOperations.UpdateLinkPagesModified(scope, enumLinks);
            }
        }

        #region support methods
        String MakeDTOFetchQuery()
        {
            string strQuery = MakeFetchQuery(
                @" Site.ID			            as SiteID,
                    Site.Path			        as SitePath,
                    Page.ID			            as PageID,
                    Page.Path			        as PagePath,
                    Page.Name			        as Name,
                    SiteOnline.URL		        as OnlineSitePath,
                    PageOnline.Path		        as OnlinePagePath,
                    OnlineContent.ContentHTML   as ContentHTML,
                    Page.DateModified		    as DateModified");
            return strQuery;
        }

        String MakeFetchQuery(string strItems)
        {
            StringBuilder sbQuery = new StringBuilder();
            sbQuery.AppendLine("SELECT");
            sbQuery.AppendLine(strItems);
            // Site is inner-joined, so a page without a matching Site row is dropped, while the
            // online tables are left-joined, so pages lacking online data still appear with nulls.
            // OnlineContent is limited to the page's lowest ContentType; for example, a page with
            // types 2 and 5 joins only its type 2 rows.
            sbQuery.AppendLine(
                @"FROM Page
                                    JOIN Site ON (Site.ID = Page.SiteID)
                                    LEFT JOIN SiteOnline ON (SiteOnline.PageID = Page.ID AND SiteOnline.SiteID = Page.SiteID)
		                            LEFT JOIN PageOnline ON (PageOnline.PageID = Page.ID AND PageOnline.SiteID = Page.SiteID)
		                            LEFT JOIN OnlineContent ON (OnlineContent.PageID = Page.ID AND OnlineContent.ContentType = (SELECT MIN(ContentType) FROM OnlineContent oc WHERE oc.PageID = Page.ID))");

            sbQuery.AppendLine("WHERE Page.ID IN @pageIDList");

            return sbQuery.ToString();
        }

        object MakeWHEREParams(IEnumerable<ILinkIDEquate> enumLinks)
        {
            dynamic dItem = new System.Dynamic.ExpandoObject();
            dItem.pageIDList = enumLinks.Select(p => p.PageID);
            return dItem;
        }
        #endregion
    }

}
