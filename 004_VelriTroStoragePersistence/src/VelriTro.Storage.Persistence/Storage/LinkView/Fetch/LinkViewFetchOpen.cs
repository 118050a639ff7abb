/*
 * Selects links for a fixed category view chosen by an OpenType, building on the base link-view
 * fetch. The constructor records the view type and sets IncludeFolders for some types. The JOIN
 * override only checks that the type is supported. The WHERE override adds one condition per type,
 * may bind parameters and may set bNoTags, then passes everything on to the base.
 */
using System;
using System.Collections.Generic;

using WelmeLio.Core.Data.Persistance.CRM.Interface;
using VelriTro.Storage.Contract.Constant;
using VelriTro.Storage.Contract.Helper;
using VelriTro.Storage.Contract.Interface.Storage;
using VelriTro.Storage.Contract.Model.Parameter;
using VelriTro.Storage.Contract.Model.Storage;

namespace VelriTro.Storage.Persistence.Storage.LinkView.Fetch
{
    public class LinkViewFetchOpen : LinkViewFetch
    {
        private readonly OpenType _viewType;

        internal LinkViewFetchOpen(IScopeConnection scopeConnection, ListFilterQP listFilter,
                                   OpenType viewType)
            : base(scopeConnection, listFilter)
        {
            _viewType = viewType;

            // Types not listed in this switch do not assign IncludeFolders in this constructor.
            switch (_viewType)
            {
                case OpenType.Expired:
                case OpenType.Named:
                case OpenType.Redirected:
                case OpenType.MultiFolder:
                case OpenType.NoTags:
                    IncludeFolders = true;
                    break;

                // FILTER
                case OpenType.All:
                    // For All, folder data is included only when the list filter is not empty
                    // according to FilterHelper.IsEmpty.
                    IncludeFolders = !FilterHelper.IsEmpty(listFilter);
                    break;
            }
        }

        public OpenType ViewType
        {
            get { return _viewType; }
        }

        protected override void AddScopeJOINExpression(List<string> sqlLines, bool bNoTags)
        {
            // This is only a check against a fixed list: each listed type falls through to the
            // base JOIN unchanged, and any other value throws NotSupportedException before any
            // JOIN text is added.
            switch (_viewType)
            {
                case OpenType.All:
                case OpenType.Unfiled:
                case OpenType.RecentVisits:
                case OpenType.RSSAggregators:
                case OpenType.Expired:
                case OpenType.ImportError:
                case OpenType.MultiFolder:
                case OpenType.Named:
                case OpenType.Redirected:
                case OpenType.NoTags:
                case OpenType.Misfits:
                    break;

                default:
                    throw new NotSupportedException("View type '" + _viewType + "' not handled by this container.");
            }

            base.AddScopeJOINExpression(sqlLines, bNoTags);
        }

        protected override void AddScopeWHEREExpression(List<string> sqlLines, dynamic dynParams,
                                                        bool bNoTags)
        {
            string strWhere = string.Empty;

            // Reusable subquery fragments: a page counts as tagged if it has any TagPage row, and
            // as filed if it has any FolderPage row.
            string strNoTags = "Page.ID NOT IN (SELECT PageID FROM TagPage)";
            string strHasTags = "Page.ID IN (SELECT PageID FROM TagPage)";
            string strNoFolders = "Page.ID NOT IN (SELECT PageID FROM FolderPage)";
            string strHasFolders = "Page.ID IN (SELECT PageID FROM FolderPage)";

            switch (_viewType)
            {
                case OpenType.All:
                    // Every view except Misfits requires the page to be filed or tagged;
                    // MultiFolder, Unfiled and NoTags each narrow that further.
                    strWhere = "(" + strHasFolders + " OR " + strHasTags + ")";
                    break;
                case OpenType.RecentVisits:
                    // Based on LinkEdit
                    strWhere = "(Page.DateCreated > @createDate) AND (" + strHasFolders + " OR " + strHasTags + ")";
                    // The window ends at local time now; if RecentWindow were seven days, pages
                    // created within the last seven days would match.
                    dynParams.createDate = DateTime.Now - LinkEdit.RecentWindow;
                    // bNoTags is a value parameter, so this change reaches only the base call
                    // below, not the caller.
                    bNoTags = true; // no need to fetch tags here...this will return ALL row matches
                    break;
                case OpenType.RSSAggregators:
                    // A page counts as a feed if its online MIME type is one of the listed XML
                    // feed types, or if it has an Rss meta entry and no Type meta whose value is
                    // article.
                    strWhere =
                        "((PageOnline.MIMEType IN ('text/xml', 'application/rdf+xml', 'application/rss+xml', 'application/atom+xml'))" +
                        " OR" +
                        "((Page.ID IN (SELECT PageID FROM OnlineMeta WHERE MetaID = 'Rss'))" +
                        " AND" +
                        "(Page.ID NOT IN (SELECT PageID FROM OnlineMeta WHERE MetaID = 'Type' AND Value = 'article'))))" +
                        " AND (" + strHasFolders + " OR " + strHasTags + ")";
                    bNoTags = true; // no need to fetch tags here...this will return ALL row matches
                    break;
                case OpenType.Expired:
                    // Compared against local DateTime.Now, so which pages count as expired depends
                    // on the server's clock and time zone.
                    strWhere = "(Page.DateExpires < @dateExpired) AND (" + strHasFolders + " OR " + strHasTags + ")";
                    dynParams.dateExpired = DateTime.Now;
                    break;
                case OpenType.ImportError:
                    // Bookmark import error.  I.e., the path of the Page vs. the PageOnline do not match
                    strWhere = "(Page.Path <> PageOnline.Path OR Site.Path <> SiteOnline.URL)" +
                        " AND (" + strHasFolders + " OR " + strHasTags + ")";
                    dynParams.dateExpired = DateTime.Now;
                    break;
                case OpenType.Named:
                    strWhere = "(PageOnline.OnlineStatus = @pageStatus)" +
                        " AND (" + strHasFolders + " OR " + strHasTags + ")";
                    dynParams.pageStatus = OnlineState.Named;
                    break;
                case OpenType.Redirected:
                    // Both HTML and HTTP redirects match, through two separately bound status
                    // parameters.
                    strWhere = "(PageOnline.OnlineStatus = @pageStatus1 OR PageOnline.OnlineStatus = @pageStatus2)" +
                        " AND (" + strHasFolders + " OR " + strHasTags + ")";
                    dynParams.pageStatus1 = OnlineState.HtmlRedirect;
                    dynParams.pageStatus2 = OnlineState.HttpRedirect;
                    break;
                case OpenType.MultiFolder:
                    // Keeps pages filed in two or more folders: a page in folders A and B counts 2
                    // and matches, while a page in A alone counts 1 and does not.
                    strWhere = "Page.ID IN (SELECT PageID FROM FolderPage GROUP BY PageID HAVING COUNT(FolderID) > 1)";
                    break;
                case OpenType.Unfiled:
                    // Unfiled means no FolderPage row but at least one TagPage row, so a page with
                    // neither shows up only under Misfits.
                    strWhere = "Page.ID NOT IN (SELECT PageID FROM FolderPage) AND (" + strHasTags + ")";
                    break;
                case OpenType.NoTags:
                    strWhere = "(" + strNoTags + " AND " + strHasFolders + ")";
                    bNoTags = true; // no need to fetch tags here...this will return ALL row matches
                    break;
                case OpenType.Misfits:
                    // Pages with neither a folder nor a tag; this is the only view not limited to
                    // filed or tagged pages.
                    strWhere = "(" + strNoFolders + " AND " + strNoTags + ")";
                    bNoTags = true; // no need to fetch tags here...this will return ALL row matches
                    break;

                default:
                    throw new NotSupportedException("View type '" + _viewType + "' not handled by this container.");
            }

            // The guard keeps a blank entry out of sqlLines.
            if (!string.IsNullOrWhiteSpace(strWhere))
                sqlLines.Add(strWhere);

            // The object cast is needed here too, because a call through base cannot be
            // dynamically dispatched.
            base.AddScopeWHEREExpression(sqlLines, (object)dynParams, bNoTags);
        }
    }
}
