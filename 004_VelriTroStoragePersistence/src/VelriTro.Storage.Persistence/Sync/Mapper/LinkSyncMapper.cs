/*
 * Splits one flat LinkSync DTO, whose fields carry Site_ and Page_ prefixes, into a site entity
 * and a page entity. The Create methods fix identity, path and creation time, then hand off to the
 * matching Update method, which copies the editable fields and the shared ServerVersion and resets
 * ClientVersion to 0.
 */
using System;
using VelriTro.Storage.Contract.Model.Sync;
using VelriTro.Storage.Persistence.Model.Table;

namespace VelriTro.Storage.Persistence.Sync.Mapper
{
    public static class LinkSyncMapper
    {
        public static SiteEntity CreateSite(LinkSync dto)
        {
            // DateCreated takes local time from DateTime.Now, not a value from the DTO.
            SiteEntity dbEntity = new SiteEntity()
            {
                ID = dto.Site_ID,
                Path = dto.Site_Path,
                DateCreated = DateTime.Now
            };
            return UpdateSite(dto, dbEntity);
        }

        internal static SiteEntity UpdateSite(LinkSync dto, SiteEntity entity)
        {
            entity.Description = dto.Site_Description;
            entity.Rating = dto.Site_Rating;
            entity.ServerVersion = dto.ServerVersion;
            entity.ClientVersion = 0;
            return entity;
        }


        public static PageEntity CreatePage(LinkSync dto)
        {
            PageEntity dbEntity = new PageEntity()
            {
                ID = dto.Page_ID,
                SiteID = dto.Site_ID,
                Path = dto.Page_Path,
                DateCreated = DateTime.Now,
            };
            return UpdatePage(dto, dbEntity);
        }

        /// <summary>
        /// IDs, SiteID and Path are set only at creation; updating an existing page leaves them as
        /// they were.
        /// </summary>
        internal static PageEntity UpdatePage(LinkSync dto, PageEntity entity)
        {
            entity.Name = dto.Page_Name;
            entity.Description = dto.Page_Description;
            entity.Rating = dto.Page_Rating;
            entity.DateExpires = dto.Page_Expires;
            entity.DateLastClick = dto.Page_LastClick;

            entity.ServerVersion = dto.ServerVersion;
            entity.ClientVersion = 0;
            return entity;
        }
    }
}
