/*
 * Stores and queries the links between a content page and the image pages it uses, held in
 * PageImage rows, which join to OnlineImage records by the image's page ID. Read methods build
 * their SQL from the OnlineImageEntity operator's generated SELECT plus a join on PageImage, and
 * return DTOs lazily inside an update scope. UpdateImages syncs a page's image set against the
 * current rows, which it reads through FetchOnlineImageLocations. The link-based overload of
 * UpdateImages turns images into their page IDs and passes them to the ID-based one.
 */
using WelmeLio.Core.Data.Persistance.CRM.Interface;
using WelmeLio.Core.Data.Persistance.CRM.Macro;
using System;
using System.Collections.Generic;
using System.Linq;
using VelriTro.Storage.Contract.Constant;
using VelriTro.Storage.Contract.Interface.Common;
using VelriTro.Storage.Contract.Interface.Storage.Relation;
using VelriTro.Storage.Contract.Model.Storage;
using VelriTro.Storage.Contract.Structure;
using VelriTro.Storage.Persistence.Model.Lifetime;
using VelriTro.Storage.Persistence.Model.Table;
using VelriTro.Storage.Persistence.Model.View;
using VelriTro.Storage.Persistence.Mapper;
using WelmeLio.Core.Data.Persistance.CRM.Helper;

namespace VelriTro.Storage.Persistence.Storage.Location
{
    public class PageImageStorage : IPageImageStorage
    {
        private readonly IScopeConnection _scopeConnection;

        private readonly ICRUDOperator<PageImageEntity> _crudOperator;
        private readonly ICRUDOperator<OnlineImageEntity> _crudOperatorImage;

        internal PageImageStorage(IScopeConnection scopeConnection)
        {
            _scopeConnection            = scopeConnection;
            _crudOperator               = CRUDOperatorCache.Operator<PageImageEntity>(_scopeConnection);
            // Two operators are kept: one writes PageImage link rows, and the other supplies the
            // OnlineImage SELECT used by the image queries.
            _crudOperatorImage          = CRUDOperatorCache.Operator<OnlineImageEntity>(_scopeConnection);
        }

        public IEnumerable<LinkURL> FetchImageLinks(ILinkID imageUrl)
        {
            using (var scopeInstance = _scopeConnection.EnterUpdate())
            {
                // Goes the reverse way: it finds the pages and sites that use the given image
                // page. DISTINCT collapses several PageImage rows for the same page into one
                // result.
                string qry = string.Concat
                (@"SELECT DISTINCT
                                Site.ID			            as SiteID,
                                Site.Path			        as SitePath,
                                Page.ID			            as PageID,
                                Page.Path			        as PagePath
                            FROM
                                Page
                                    JOIN Site ON (Page.SiteID = Site.ID)
                                    JOIN PageImage ON (Page.ID = PageImage.PageID)
                            WHERE
                                PageImage.ImagePageID = @imagePageID");

                foreach (var linkURLRecord in scopeInstance.FetchAll<LinkURLConstruct>(qry, new { imagePageID = imageUrl.PageID }))
                {
                    yield return new LinkURL(linkURLRecord);
                }
            }
        }

        public IEnumerable<OnlineImage> FetchImages(ILinkID linkUrl)
        {
            // string.Replace changes every "SELECT" in the generated statement, not just the
            // first. DISTINCT stops an image linked twice to the page from being returned twice.
            string qry = _crudOperatorImage.SelectStatement.Replace("SELECT", "SELECT DISTINCT");
            qry += string.Concat
            (@"JOIN PageImage ON (PageImage.ImagePageID = OnlineImage.PageID)
                                WHERE PageImage.PageID = @pageID");

            using (var scopeInstance = _scopeConnection.EnterUpdate())
            {
                foreach (var pageImage in scopeInstance.FetchAll<OnlineImageEntity>(qry, new { pageID = linkUrl.PageID }))
                {
                    yield return pageImage.ToDTO();
                }
            }
        }

        public IEnumerable<OnlineImage> FetchImages(IEnumerable<ILinkID> linkUrls)
        {
            string qry = _crudOperatorImage.SelectStatement.Replace("SELECT", "SELECT DISTINCT");
            qry += string.Concat
            (@"JOIN PageImage ON (PageImage.ImagePageID = OnlineImage.PageID)
                                WHERE PageImage.PageID IN @pageIDs");

            using (var scopeInstance = _scopeConnection.EnterUpdate())
            {
                // The page IDs are passed as a lazy Select, so the caller's sequence is enumerated
                // when the query parameters are read.
                foreach (var pageImage in scopeInstance.FetchAll<OnlineImageEntity>(qry, new { pageIDs = linkUrls.Select(link=>link.PageID) }))
                {
                    yield return pageImage.ToDTO();
                }
            }
        }

        public IEnumerable<OnlineImage> FetchPendingImages(ILinkID linkUrl)
        {
            string qry = _crudOperatorImage.SelectStatement.Replace("SELECT", "SELECT DISTINCT");
            qry += string.Concat
            (@"JOIN PageImage ON (PageImage.ImagePageID = OnlineImage.PageID)
                                WHERE
                                    PageImage.PageID        = @pageID AND
                                    OnlineImage.ImageStatus IN @imageStatus");

            using (var scopeInstance = _scopeConnection.EnterUpdate())
            {
                // Only images whose status is None or Online are returned. Any other status value
                // is filtered out.
                var states = new ImageOnlineState[] { ImageOnlineState.None, ImageOnlineState.Online };
                foreach (var pageImage in scopeInstance.FetchAll<OnlineImageEntity>(qry, new { pageID = linkUrl.PageID, imageStatus = states }))
                {
                    yield return pageImage.ToDTO();
                }
            }
        }

        public OnlineImage FetchDisplayImage(ILinkID linkUrl)
        {
            string qry = _crudOperatorImage.SelectStatement;
            // Picks one online image that has image data, choosing the lowest ImageType value.
            // With types 2 and 5, the type 2 image is returned. No DISTINCT is added, because
            // LIMIT 1 already yields a single row.
            qry += string.Concat
            (@"JOIN PageImage ON (PageImage.ImagePageID = OnlineImage.PageID)
                                WHERE
                                    PageImage.PageID        = @pageID AND
                                    OnlineImage.ImageStatus = @imageStatus AND
                                    OnlineImage.Image       IS NOT NULL
                                ORDER BY
                                    OnlineImage.ImageType
                                LIMIT 1");

            using (var scopeInstance = _scopeConnection.EnterUpdate())
            {
                // FetchSingle is called with a query capped at one row, and its result is mapped
                // straight to a DTO.
                var image = scopeInstance.FetchSingle<OnlineImageEntity>(qry, new { pageID = linkUrl.PageID, imageStatus = ImageOnlineState.Online });

                return image.ToDTO();
            }
        }

        public int UpdateImages(ILinkID linkUrl, IEnumerable<OnlineImage> enumOnlineImages, bool bReset)
        {
            // ToList builds the page ID list once, before the scope opens, so the caller's images
            // are not enumerated again later.
            return UpdateImages(linkUrl, enumOnlineImages.Select(img=>img.ImageURL.PageID).ToList(), bReset);
        }

        /// <summary>
        /// Unlike the folder and tag versions, images that are already linked are not counted. With
        /// existing {10,20}, requested {20,30} and bReset true, 10 is deleted and 30 is inserted,
        /// which gives 2.
        /// </summary>
        public int UpdateImages(ILinkID linkUrl, IEnumerable<long> enumOnlineImages, bool bReset)
        {
            int iUpdated = 0;

            using (var scopeInstance = _scopeConnection.EnterUpdate())
            {
                // ToDictionary throws if the page has two PageImage rows with the same
                // ImagePageID.
                var dictPageImages = FetchOnlineImageLocations(linkUrl).ToDictionary(tl => tl.ImagePageID);

                var setNew = new HashSet<long>(enumOnlineImages);

                if (bReset)
                {
                    // The Where runs against the dictionary already built, so deleting rows while
                    // looping does not change what is iterated.
                    foreach (var kvp in dictPageImages.Where(kvp => !setNew.Contains(kvp.Key)))
                    {
                        _crudOperator.DeleteWhere(_scopeConnection, new { pageID = linkUrl.PageID, imagePageID = kvp.Key });
                        ++iUpdated;
                    }
                }

                foreach (var newOnlineImage in setNew)
                {
                    if (!dictPageImages.TryGetValue(newOnlineImage, out var pageImage))
                    {
                        var pageImageEntity = new PageImageEntity
                        {
                            PageID      = linkUrl.PageID,
                            ImagePageID = newOnlineImage
                        };

                        _crudOperator.Insert(_scopeConnection, pageImageEntity);
                        ++iUpdated;
                    }
                }

                return iUpdated;
            }
        }

        /// <summary>
        /// Reads the full PageImage rows for the page using the link operator's own SELECT.
        /// UpdateImages uses them to decide which links to delete or insert.
        /// </summary>
        private IEnumerable<PageImageEntity> FetchOnlineImageLocations(ILinkID linkUrl)
        {
            string qry = _crudOperator.SelectStatement;
            qry += "WHERE PageImage.PageID = @pageID";

            using (var scopeInstance = _scopeConnection.EnterUpdate())
            {
                foreach (var row in scopeInstance.FetchAll<PageImageEntity>(qry, new { pageID = linkUrl.PageID }))
                {
                    yield return row;
                }
            }
        }
    }
}
