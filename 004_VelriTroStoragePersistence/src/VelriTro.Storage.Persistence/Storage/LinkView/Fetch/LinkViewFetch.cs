/*
 * Builds SQL SELECT statements over the Page and Site tables and their related online, note,
 * content, tag, image and, optionally, folder tables, then maps the rows into link URL, browse and
 * view models. Every query is assembled by MakeFetchQuery, which puts the requested columns, the
 * fixed joins, any joins a derived class adds and the WHERE terms from the list filter into one
 * statement. The WHERE builder writes its parameter values into the same dynamic object that is
 * later passed to DTOMacro.FetchAll, so a query string and its parameter object must always be
 * built together. FetchAll groups the joined rows by page, merges tags and folders into sorted
 * lists, and reports change dates to a DeltaMonitor so that a later call can ask only for changed
 * pages.
 */
using WelmeLio.Core.Data.Model.Common;
using WelmeLio.Core.Data.Persistance.CRM.Interface;
using WelmeLio.Core.Data.Persistance.CRM.Macro;
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Linq;
using System.Text;
using VelriTro.Storage.Contract.Constant;
using VelriTro.Storage.Contract.Interface.Common;
using VelriTro.Storage.Contract.Interface.Storage.ListView;
using VelriTro.Storage.Contract.Model.Composite;
using VelriTro.Storage.Contract.Model.Other;
using VelriTro.Storage.Contract.Model.Parameter;
using VelriTro.Storage.Contract.Model.Storage;
using VelriTro.Storage.Contract.Model.View;
using VelriTro.Storage.Contract.Structure;
using VelriTro.Storage.Persistence.Mapper;
using VelriTro.Storage.Persistence.Model.View;

namespace VelriTro.Storage.Persistence.Storage.LinkView.Fetch
{
    using LinkView = VelriTro.Storage.Contract.Model.Composite.LinkView;

    /// <summary>
    /// Derived classes, which can only be declared in this assembly because the constructor is
    /// internal, can add scope joins and filters through the two virtual hooks and turn folder data
    /// on through IncludeFolders.
    /// </summary>
    public abstract class LinkViewFetch : ILinkViewFetch
    {
        private readonly IScopeConnection _scopeConnection;
        /// <summary>
        /// May be null, in which case AddScopeWHEREExpression adds no filter terms at all.
        /// </summary>
        private readonly ListFilterQP _listFilter;
        /// <summary>
        /// Changes the shape of several SQL pieces: the folder joins, the folder columns, the
        /// folder term in the delta filter and the folder date in GetModified. It should be set
        /// before any fetch runs, so that all of these pieces agree.
        /// </summary>
        private bool _includeFolders;

        internal LinkViewFetch(IScopeConnection scopeConnection, ListFilterQP listFilter)
        {
            _scopeConnection = scopeConnection;
            _listFilter = listFilter;
        }

        protected IScopeConnection Connection { get { return _scopeConnection; } }

        public bool IncludeFolders { get { return _includeFolders; } protected set{ _includeFolders = value; } }

        //PUBLIC METHODS
        public IEnumerable<LinkURL> FetchAllURLs()
        {
            // This is an iterator, so the scope is entered only when enumeration begins and is
            // held until the caller finishes or disposes the enumerator.
            using (var scopeInstance = _scopeConnection.EnterUpdate())
            {
                dynamic dynParams = new ExpandoObject();
                var strQuery = MakeFetchQuery(@"
                    Site.ID			            as SiteID,
                    Site.Path			        as SitePath,
                    Page.ID			            as PageID,
                    Page.Path			        as PagePath", null, dynParams);

                // The column aliases match the LinkURLConstruct members that the rows are read
                // into.
                foreach (LinkURLConstruct record in DTOMacro.FetchAll<LinkURLConstruct>(scopeInstance, strQuery, dynParams))
                    yield return new LinkURL(record);
            }
        }

        public IEnumerable<LinkBrowse> FetchTopBrowseURLs(int linkCount)
        {
            using (var scopeInstance = _scopeConnection.EnterUpdate())
            {
                dynamic dynParams = new ExpandoObject();
                var strQuery = MakeFetchQuery(@"
                    Site.ID			            as SiteID,
                    Site.Path			        as SitePath,
                    Page.ID			            as PageID,
                    Page.Path			        as PagePath,
                    Page.BrowserID		        as BrowserID,
                    Page.OpenMode		        as OpenMode", null, dynParams);

                // Appended after the WHERE clause that MakeFetchQuery may have produced, so
                // sorting and the row limit apply to the rows that were already filtered.
                strQuery += @"
                    ORDER BY Page.Name, Site.Path, Page.Path
                    LIMIT @linkCount";

                // Set after the filter parameters were added, in the same object, so @linkCount
                // travels with @searchExp and the other filter values.
                dynParams.linkCount = linkCount;

                foreach (LinkBrowseConstruct record in DTOMacro.FetchAll<LinkBrowseConstruct>(scopeInstance, strQuery, dynParams))
                    yield return LinkViewMapper.ToDTO(record);
            }
        }

        public IEnumerable<long> FetchAllIDs()
        {
            dynamic dynParams = new ExpandoObject();
            var strQuery = MakeFetchQuery(@"Page.ID", null, dynParams);
            // The query text is built before the scope is entered, unlike the other iterators. The
            // scope is still held only while the caller enumerates.
            using (var scopeInstance = _scopeConnection.EnterUpdate())
            {
                foreach (long record in DTOMacro.FetchAll<long>(scopeInstance, strQuery, dynParams))
                    yield return record;
            }
        }

        /// <summary>
        /// Runs eagerly, unlike the other fetch methods. The joins return one row per page, tag and
        /// folder combination, and the rows are folded into one LinkView per PageID.
        /// </summary>
        public IEnumerable<LinkView> FetchAll(DeltaMonitor deltaMonitor)
        {
            Dictionary<long, LinkView> pageLinks = new Dictionary<long, LinkView>();
            List<string> listFilterItems = null;
            dynamic dynParams = new ExpandoObject();

            using (var scopeInstance = _scopeConnection.EnterUpdate())
            {
                //DELTA 
                if (deltaMonitor.LastModified.HasValue)
                {
                    // The delta subquery gets its own parameter object only while its text is
                    // built. Its @dateModified and any filter parameters must also be present in
                    // dynParams, because only dynParams is sent with the final statement.
                    dynamic dynDeltaParams = new ExpandoObject();
                    dynDeltaParams.dateModified = deltaMonitor.LastModified;
                    var strDeltaSubQuery = MakeFetchQuery(@"Page.ID", new List<string>() { MakeDeltaFilterQuery() }, dynDeltaParams);
                    listFilterItems = new List<string>();
                    // Wrapped as an IN subquery, so pages changed in any joined table are chosen
                    // first and the main query then still returns all of their tag and folder
                    // rows.
                    listFilterItems.Add("Page.ID IN (" + strDeltaSubQuery + ")");
                    // The main MakeFetchQuery call adds the same filter values to dynParams under
                    // the same names, so together with this line every parameter in the embedded
                    // subquery has a value.
                    dynParams.dateModified = deltaMonitor.LastModified;
                }

                //MAIN
                var strQuery = MakeFetchQuery(BaseFetchDetailQuery(), listFilterItems, dynParams);

                Tag.NameComparer tagNameComparer = new Tag.NameComparer();
                FolderList.NameComparer folderNameComparer = null;
                // Only needed when folders are joined. It stays null otherwise, and the folder
                // branch below is skipped then as well.
                if (_includeFolders) folderNameComparer = new FolderList.NameComparer();

                foreach (LinkViewConstruct linkView in DTOMacro.FetchAll<LinkViewConstruct>(scopeInstance, strQuery, dynParams))
                {
                    LinkView storageModel;
                    // The first row seen for a page creates its model. Later rows for the same
                    // page only add tags or folders.
                    if(pageLinks.TryGetValue(linkView.PageID, out storageModel)==false)
                    {
                        storageModel = LinkViewMapper.ToDTO(linkView);
                        pageLinks.Add(linkView.PageID, storageModel);

                        // The change dates are read from this first row of the page only.
                        deltaMonitor.CheckModified(GetModified(linkView));
                    }

                    //Tags
                    if (linkView.TagID.HasValue)
                    {
                        Tag storageTag = LinkViewMapper.ToTag(linkView);
                        if (storageTag != null)
                        {
                            // BinarySearch returns the bitwise complement of the insertion point
                            // when no tag compares as equal. For example, with the tags Alpha and
                            // Gamma, Beta gives ~1, so it is inserted at index 1. The list
                            // therefore stays sorted by name, and a tag repeated by a folder join
                            // is not added twice.
                            int nIndex = storageModel.Tags.BinarySearch(storageTag, tagNameComparer);
                            if (nIndex < 0) storageModel.Tags.Insert(~nIndex, storageTag);
                        }
                    }


                    if (_includeFolders)
                    {
                        FolderList folderList = LinkViewMapper.ToViewFolder(linkView);
                        if (folderList != null)
                        {
                            // Same sorted insert as the tags: a folder repeated across tag rows is
                            // found again and skipped.
                            int nIndex = storageModel.Folders.BinarySearch(folderList, folderNameComparer);
                            if (nIndex < 0) storageModel.Folders.Insert(~nIndex, folderList);
                        }
                    }
                }
            }

            return pageLinks.Values;
        }

        //VIRTUAL METHODS
        protected virtual void AddScopeJOINExpression(List<string> sqlLines, bool bNoTags)
        {
            //DOES NOTHING FOR THIS STORAGE
        }

        /// <summary>
        /// Adds one SQL term per filter that is set and puts the matching values on dynParams.
        /// MakeFetchQuery wraps each term in parentheses and joins the terms with AND. bNoTags is
        /// false in every call shown here.
        /// </summary>
        protected virtual void AddScopeWHEREExpression(List<string> sqlLines, dynamic dynParams, bool bNoTags)
        {
            if (_listFilter != null)
            {
                #region Search Text
                if(string.IsNullOrEmpty(_listFilter.Search)==false)
                {
                    string strSearchExp;

                    // IndexOf is called on the literals, so this branch runs when the search text
                    // is not a part of ftp, www or https. For example, news takes this branch,
                    // while ww or http take the else branch, which leaves out the Site and Page
                    // path columns and meta values of the Path type.
                    if ("ftp".IndexOf(_listFilter.Search)==-1 && "www".IndexOf(_listFilter.Search)==-1 && "https".IndexOf(_listFilter.Search) == -1)
                    {
                        strSearchExp = @"((Site.Path LIKE @searchExp OR Page.Path LIKE @searchExp OR Page.Name LIKE @searchExp OR Page.Description LIKE @searchExp)" +
                                        "OR" +
                                        "(Page.ID IN (SELECT PageID FROM PageNote WHERE PageNote.Note LIKE @searchExp))" +
                                        "OR" +
                                        "(Page.ID IN (SELECT PageID FROM OnlineMeta WHERE OnlineMeta.Value LIKE @searchExp)))";
                    }
                    else
                    {
                        strSearchExp = @"((Page.Name LIKE @searchExp OR Page.Description LIKE @searchExp)" +
                                        "OR" +
                                        "(Page.ID IN (SELECT PageID FROM PageNote WHERE PageNote.Note LIKE @searchExp))" +
                                        "OR" +
                                        "(Page.ID IN (SELECT PageID FROM OnlineMeta WHERE Type <> @metaType AND OnlineMeta.Value LIKE @searchExp)))";

                        // Only the else branch uses @metaType, so it is only set there.
                        dynParams.metaType = OnlineMetaType.Path;
                    }
                    sqlLines.Add(strSearchExp);

                    // One formatted value serves every LIKE in the chosen expression.
                    dynParams.searchExp = _scopeConnection.Factory.FormatterValue.ToQueryParameter(_listFilter.Search, true);
                }
                #endregion

                #region Online State
                if(_listFilter.OnlineState!=null)
                {
                    sqlLines.Add("PageOnline.OnlineStatus = @onlineState");
                    dynParams.onlineState = _listFilter.OnlineState;
                }
                #endregion

                #region Ratings
                // The default range of 0 to 5 adds no term. A narrower range compares the page
                // rating, or the site rating when the page has none, with the inclusive BETWEEN
                // bounds.
                if (_listFilter.RatingMin > 0 || _listFilter.RatingMax < 5)
                {
                    sqlLines.Add("(CASE WHEN Page.Rating IS NULL THEN Site.Rating ELSE Page.Rating END) BETWEEN @ratingMin AND @ratingMax");
                    dynParams.ratingMin = _listFilter.RatingMin;
                    dynParams.ratingMax = _listFilter.RatingMax;
                }
                #endregion

                #region Tags
                // When bNoTags is true, the tag include and exclude terms are left out.
                if (bNoTags== false)
                {
                    #region Include Tags
                    // An empty or null array adds no term, so the filter does not turn into an IN
                    // clause with nothing in it.
                    if (_listFilter.InlcudeTags != null && _listFilter.InlcudeTags.Length > 0)
                    {
                        sqlLines.Add("Page.ID IN (SELECT PageID FROM TagPage WHERE TagID IN @includeTags)");
                        dynParams.includeTags = _listFilter.InlcudeTags;
                    }
                    #endregion

                    #region Exclude Tags
                    if (_listFilter.ExcludeTags != null && _listFilter.ExcludeTags.Length > 0)
                    {
                        sqlLines.Add("Page.ID NOT IN (SELECT PageID FROM TagPage WHERE TagID IN @excludeTags)");
                        dynParams.excludeTags = _listFilter.ExcludeTags;
                    }
                    #endregion
                }
                #endregion
            }
        }

        //PRIVATE METHODS
        private string MakeFetchQuery(string strItems, List<string> listFilterItems, dynamic dynParams)
        {
            // Puts the statement together in this order: SELECT DISTINCT with the given columns,
            // the fixed joins, the scope joins and then WHERE. DISTINCT removes identical rows
            // produced by the one-to-many joins.
            StringBuilder sbQuery = new StringBuilder();
            List<string> listJoinOrFilterWhere = new List<string>();

            sbQuery.AppendLine("SELECT DISTINCT");
            sbQuery.AppendLine(strItems);
            sbQuery.AppendLine("FROM");

            AddBaseJOINExpression(sbQuery);

            //JOIN
            listJoinOrFilterWhere.Clear();
            AddScopeJOINExpression(listJoinOrFilterWhere, false);
            if (listJoinOrFilterWhere.Count > 0)
            {
                for (int i = 0; i < listJoinOrFilterWhere.Count; i++)
                    sbQuery.AppendLine(listJoinOrFilterWhere[i]);
            }

            //MAIN WHERE
            listJoinOrFilterWhere.Clear();
            // The scope terms come first and the caller's extra terms after them. Both lists end
            // up in the same AND chain.
            AddScopeWHEREExpression(listJoinOrFilterWhere, dynParams, false);
            if (listFilterItems != null && listFilterItems.Count > 0)
                listJoinOrFilterWhere.AddRange(listFilterItems);


            //Append
            if (listJoinOrFilterWhere.Count > 0)
            {
                int nIndex = 0;
                sbQuery.AppendLine("WHERE");
                for (; nIndex < listJoinOrFilterWhere.Count; nIndex++)
                {
                    // Each term gets its own parentheses, so OR chains such as the search or delta
                    // terms stay grouped. For example, the terms A OR B and C give WHERE (A OR B)
                    // AND (C).
                    if (nIndex > 0) sbQuery.AppendLine(" AND ");
                    sbQuery.Append("(");
                    sbQuery.Append(listJoinOrFilterWhere[nIndex]);
                    sbQuery.AppendLine(")");
                }
            }
            return sbQuery.ToString();
        }

        /// <summary>
        /// Uses the joined table names, so it only works inside a query built by MakeFetchQuery.
        /// The Folder term is added only when the Folder join is present as well.
        /// </summary>
        private string MakeDeltaFilterQuery()
        {
            var strWhere = new StringBuilder();
            strWhere.AppendLine(@"(Site.DateModified > @dateModified) OR
                    (Page.DateModified > @dateModified) OR
                    (SiteOnline.DateModified > @dateModified) OR
                    (PageOnline.DateModified > @dateModified) OR
                    (PageNote.DateModified > @dateModified) OR
                    (OnlineContent.DateModified > @dateModified) OR
                    (Tag.DateModified > @dateModified) OR
                    (pivotImage.IconImageModified > @dateModified) OR
                    (pivotImage.PageImageModified > @dateModified)");

            if (_includeFolders)
            {
                strWhere.Append(" OR");
                strWhere.AppendLine("(Folder.DateModified > @dateModified)");
            }
            return strWhere.ToString();
        }

        /// <summary>
        /// The aliases are the member names of LinkViewConstruct that the rows are read into. The
        /// *Modified columns feed GetModified.
        /// </summary>
        private string BaseFetchDetailQuery()
        {
            var strQuery = new StringBuilder();
            strQuery.AppendLine(@"Site.ID			        as SiteID,
                    Site.Path			        as SitePath,
                    Page.ID			            as PageID,
                    Page.Path			        as PagePath,
                    Page.Name			        as Name,
                    Page.Description		    as Description,
                    Page.BrowserID		        as BrowserID,
                    Page.OpenMode		        as OpenMode,
                    CASE WHEN PageNote.PageID IS NULL THEN 0 ELSE 1 END as HasNote,
                    CASE WHEN OnlineContent.PageID IS NULL THEN 0 ELSE 1 END as HasContent,
                    CASE WHEN Page.Rating IS NULL THEN Site.Rating ELSE Page.Rating END as Rating,
                    Page.DateExpires	        as Expires,
                    Page.DateLastClick	        as LastClick,
                    Page.DateCreated	        as Created,
                    Page.DateModified	        as Modified,
                    PageOnline.DatePublished    as Published,
                    PageOnline.MIMEType		    as ContentTypeName,
                    PageOnline.OnlineStatus	    as PageStatus,
                    PageOnline.DateLastCheck	as LastCheck,
                    --
                    Tag.ID                      as TagID,
                    Tag.Name                    as TagName,
                    Tag.DisplayColor            as TagColor,
                    --
	                pivotImage.IconImagePath,
	                pivotImage.IconImageStatus,
	                pivotImage.PageImagePath,
	                pivotImage.PageImageStatus,
                    --
                    Page.DateModified	        as PageModified,
                    Site.DateModified	        as SiteModified,
                    PageOnline.DateModified     as PageOnlineModified,
                    SiteOnline.DateModified     as SiteOnlineModified,
                    PageNote.DateModified	    as PageNoteModified,
                    OnlineContent.DateModified  as OnlineContentModified,
                    Tag.DateModified            as TagModified,
	                pivotImage.IconImageModified,
	                pivotImage.PageImageModified");

            if (_includeFolders)
            {
                // The base list has no trailing comma, so the comma is added here only when folder
                // columns follow.
                strQuery.Append(",");
                strQuery.AppendLine(@"FolderPage.FolderID          as FolderID,
                    Folder.ParentID                as FolderParentID,
                    Folder.Name                    as FolderName,
                    --
                    Folder.DateModified            as FolderModified");
            }
            return strQuery.ToString();
        }

        private void AddBaseJOINExpression(StringBuilder sbQuery)
        {
            // Site is an inner join, so a page without a matching site is left out. The other
            // joins are LEFT joins, so a page is still returned when it has no note, tag, image or
            // online data.
            sbQuery.AppendLine(@"Page
		            JOIN Site ON (Site.ID = Page.SiteID)
                    LEFT JOIN SiteOnline ON (SiteOnline.PageID = Page.ID AND SiteOnline.SiteID = Page.SiteID)
		            LEFT JOIN PageOnline ON (PageOnline.PageID = Page.ID AND PageOnline.SiteID = Page.SiteID)
                    LEFT JOIN PageNote ON (PageNote.PageID = Page.ID)
		            LEFT JOIN OnlineContent ON (OnlineContent.PageID = Page.ID)
                    LEFT JOIN TagPage ON (TagPage.PageID = Page.ID)
                    LEFT JOIN Tag ON (Tag.ID = TagPage.TagID)
                    --
                    LEFT JOIN
		            (
			            SELECT
				            PageImage.PageID							as PageID,
				            --
				            MAX(CASE WHEN OnlineImage.ImageType=0 THEN OnlineImage.Path END)            as IconImagePath,
				            MAX(CASE WHEN OnlineImage.ImageType=0 THEN OnlineImage.ImageStatus END)     as IconImageStatus,
				            MAX(CASE WHEN OnlineImage.ImageType=0 THEN OnlineImage.DateModified END)    as IconImageModified,
				            --
				            MAX(CASE WHEN OnlineImage.ImageType=1 THEN OnlineImage.Path END)            as PageImagePath,
				            MAX(CASE WHEN OnlineImage.ImageType=1 THEN OnlineImage.ImageStatus END)     as PageImageStatus,
				            MAX(CASE WHEN OnlineImage.ImageType=1 THEN OnlineImage.DateModified END)    as PageImageModified
			            FROM
				            PageImage
					            LEFT JOIN OnlineImage ON (OnlineImage.PageID = PageImage.ImagePageID)
			            GROUP BY
				            PageImage.PageID
			            HAVING
				            PageImage.PageID = MIN(PageImage.PageID)
		            ) pivotImage ON (pivotImage.PageID = Page.ID)");

            // Added after pivotImage, so FolderPage and Folder exist only when folders are
            // included. The folder columns and the delta term depend on these joins.
            if (_includeFolders)
            {
                sbQuery.AppendLine(@"LEFT JOIN FolderPage ON (FolderPage.PageID = Page.ID)
                      LEFT JOIN Folder ON (Folder.ID = FolderPage.FolderID)");
            }
        }

        /// <summary>
        /// Yields nine dates, plus the folder date when folders are included, in a fixed order for
        /// DeltaMonitor.CheckModified. Null dates are passed on as they are.
        /// </summary>
        private IEnumerable<DateTime?> GetModified(LinkViewConstruct linkView)
        {
            yield return linkView.SiteModified;
            yield return linkView.PageModified;
            yield return linkView.SiteOnlineModified;
            yield return linkView.PageOnlineModified;
            yield return linkView.PageNoteModified;
            yield return linkView.OnlineContentModified;
            yield return linkView.TagModified;
            yield return linkView.IconImageModified;
            yield return linkView.PageImageModified;
            if (_includeFolders)
                yield return linkView.FolderModified;
        }
    }
}
