/*
 * Reads and deletes the note attached to pages, joining each page with its site and its optional
 * PageNote row. Each public method opens an update scope from the shared connection and builds its
 * SQL text with MakeDTOFetchQuery and MakeFetchQuery. It binds page ids through the
 * MakeWHEREParams overloads and runs the query with DTOMacro. Calls that take many links split the
 * ids into batches of at most 950 and run the same statement once per batch. Deletion ends by
 * passing every given link to PageStorageOperations.UpdateLinkPagesModified inside the same scope.
 */
using WelmeLio.Core.Data.Persistance.CRM.Interface;
using WelmeLio.Core.Data.Persistance.CRM.Macro;
using WelmeLio.Core.Data.Schema.Model.Table;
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
using VelriTro.Storage.Persistence.Mapper;
using VelriTro.Storage.Persistence.Macro;
using VelriTro.Storage.Persistence.Model.Table;
using VelriTro.Storage.Persistence.Model.View;

namespace VelriTro.Storage.Persistence.Storage.Batch
{
    public class LinkListNoteStorage : ILinkListNoteStorage
    {
        private readonly IScopeConnection _scopeConnection;

        /// <summary>
        /// Internal, so only code in this assembly constructs it. The connection is kept, and each
        /// call opens its own scope from it.
        /// </summary>
        internal LinkListNoteStorage(IScopeConnection scopeConnection)
        {
            _scopeConnection = scopeConnection;
        }

        protected IScopeConnection Connection => _scopeConnection;

        /// <summary>
        /// Runs the single-id form of the query. If the query yields several rows, each one is
        /// mapped and only the last survives. Null is returned when no row matches.
        /// </summary>
        public LinkNote FetchItem(ILinkIDEquate linkUrl)
        {
            LinkNote linkResult = null;

            using (IScopeInstance instance = _scopeConnection.EnterUpdate())
            {
                string strQuery = MakeDTOFetchQuery(true);

                dynamic specWHERE = MakeWHEREParams(linkUrl);

                foreach (LinkNoteConstruct dtoNote in DTOMacro.FetchAll<LinkNoteConstruct>(instance, strQuery, specWHERE))
                {
                    linkResult = LinkViewMapper.ToDTO(dtoNote);
                }
            }

            return linkResult;
        }

        /// <summary>
        /// This is an iterator method, so no scope is opened until the caller starts enumerating.
        /// The scope stays open until enumeration ends or the enumerator is disposed.
        /// </summary>
        public IEnumerable<LinkNote> FetchItems(IEnumerable<ILinkIDEquate> enumLinks)
        {
            using (IScopeInstance instance = _scopeConnection.EnterUpdate())
            {
                // Build page note fetch query.
                string strQuery = MakeDTOFetchQuery(false);

                // Example: 2000 links give batches of 950, 950 and 100, and each batch runs as a
                // separate query in the same scope.
                foreach (IEnumerable<ILinkIDEquate> enumBatchLinks in CollectionHelper.Partition(enumLinks, 950))
                {
                    // Bind link ids to query parameter.
                    dynamic specWHERE = MakeWHEREParams(enumBatchLinks);

                    foreach (LinkNoteConstruct dtoNote in DTOMacro.FetchAll<LinkNoteConstruct>(instance, strQuery, specWHERE))
                    {
                        // Fetch and pass out resulting link notes.
                        yield return LinkViewMapper.ToDTO(dtoNote);
                    }
                }
            }
        }

        /// <summary>
        /// Deletes the PageNote rows of the given pages batch by batch. Pages themselves are
        /// untouched.
        /// </summary>
        public void DeleteItems(IEnumerable<ILinkIDEquate> enumLinks)
        {
            using (IScopeInstance instance = _scopeConnection.EnterUpdate())
            {
                // Build query.
                string strQuery = "DELETE FROM PageNote WHERE PageID IN @pageIDList";

                foreach (IEnumerable<ILinkIDEquate> enumBatchLinks in CollectionHelper.Partition(enumLinks, 950))
                {
                    // Bind id list param to query string.
                    DTOMacro.Execute(instance, strQuery, new
                    {
                        pageIDList = enumBatchLinks.Select(p => p.PageID)
                    });
                }

                // Runs after all batch deletes and receives the whole original sequence rather
                // than the batches, so enumLinks is enumerated a second time here.
                PageStorageOperations.UpdateLinkPagesModified(instance, enumLinks);
            }
        }

        private string MakeDTOFetchQuery(bool bSingle)
        {
            string strItems = @" Site.ID			            as SiteID,
                    Site.Path			        as SitePath,
                    Page.ID			            as PageID,
                    Page.Path			        as PagePath,
                    Page.Name			        as Name,
                    PageNote.Note	    	    as Note,
                    PageNote.NoteSecret	    	as NoteSecret,
                    PageNote.DateModified       as DateModified";

            return MakeFetchQuery(strItems, bSingle);
        }

        private string MakeFetchQuery(string strItems, bool bSingle)
        {
            StringBuilder sbQuery = new StringBuilder();

            // Add query lines.
            sbQuery.AppendLine("SELECT");
            sbQuery.AppendLine(strItems);
            // The LEFT JOIN keeps pages that have no PageNote row, returning null note columns for
            // them. The inner join on Site drops pages whose SiteID has no Site row.
            sbQuery.AppendLine(@"FROM Page
		                            LEFT JOIN PageNote ON (PageNote.PageID = Page.ID)
                                    JOIN Site ON (Site.ID = Page.SiteID)");

            // The parameter name chosen here must match the member set by the matching
            // MakeWHEREParams overload: pageID for one link, pageIDList for many.
            if (bSingle)
            {
                sbQuery.AppendLine("WHERE Page.ID = @pageID");
            }
            else
            {
                sbQuery.AppendLine("WHERE Page.ID IN @pageIDList");
            }

            return sbQuery.ToString();
        }

        private dynamic MakeWHEREParams(ILinkIDEquate linkUrl)
        {
            // An ExpandoObject gives a parameter object whose single member is added at runtime.
            dynamic dynamicParams = new ExpandoObject();

            dynamicParams.pageID = linkUrl.PageID;

            return dynamicParams;
        }

        private dynamic MakeWHEREParams(IEnumerable<ILinkIDEquate> enumLinks)
        {
            dynamic dynamicParams = new ExpandoObject();

            // Select is lazy, so the ids are projected only when the parameter value is read.
            dynamicParams.pageIDList = enumLinks.Select(p => p.PageID);

            return dynamicParams;
        }
    }
}
