/*
 * Maps four link tables (Site, Page, SiteOnline and PageOnline) to and from their edit-part DTOs.
 * Each region has an UpdateDTO that copies entity fields onto an existing DTO, a Create method
 * that builds a new entity with its keys and DateCreated, and an UpdateEntity that copies editable
 * fields back. Key fields and DateCreated are set only by the Create methods, except for Site,
 * where UpdateEntity also copies ID and Path. A page takes its SiteID from its parent site entity,
 * and both online entities start as Not_Checked_Yet.
 */
using System;
using WelmeLio.Core.WEB.Common.MIMETypes;
using VelriTro.Storage.Contract.Constant;
using VelriTro.Storage.Contract.Model.Storage;
using VelriTro.Storage.Contract.Model.Storage.LinkEditParts;
using VelriTro.Storage.Persistence.Helper;
using VelriTro.Storage.Persistence.Model.Table;

namespace VelriTro.Storage.Persistence.Mapper
{
    public static class LinkMapper
    {
        #region Site (Entity) ConverstionStorage
        /// <summary>
        /// Copies only Description and Rating; the DTO's ID and Path are left as they are.
        /// </summary>
        internal static SiteLE UpdateDTO(SiteEntity entity, SiteLE dto)
        {
            dto.Description = entity.Description;
            dto.Rating = entity.Rating;
            return dto;
        }

        /// <summary>
        /// The ID is supplied by the caller rather than generated, unlike the Guid keys created by
        /// the folder and tag mappers.
        /// </summary>
        public static SiteEntity CreateSite(long lngID, string strPath)
        {
            return new SiteEntity()
            {
                ID = lngID,
                Path = strPath,
                DateCreated = DateTime.Now
            };
        }
        /// <summary>
        /// Unlike the other UpdateEntity methods, this one also overwrites ID and Path, so the
        /// DTO's ID replaces the entity's key.
        /// </summary>
        internal static SiteEntity UpdateEntity(SiteLE dto, SiteEntity entity)
        {
            entity.ID            = dto.ID;
            entity.Path          = dto.Path;
            entity.Description   = dto.Description;
            entity.Rating        = dto.Rating;
            return entity;
        }
        #endregion

        #region Page (Entity) ConverstionStorage
        /// <summary>
        /// ID, SiteID, Path and DateCreated are not copied onto the DTO.
        /// </summary>
        internal static PageLE UpdateDTO(PageEntity entity, PageLE dto)
        {
            dto.Name            = entity.Name;
            dto.Description     = entity.Description;
            dto.Rating          = entity.Rating;
            dto.BrowserID       = entity.BrowserID;
            dto.OpenMode        = entity.OpenMode;
            dto.DateExpires     = entity.DateExpires;
            dto.DateLastClick   = entity.DateLastClick;
            return dto;
        }

        /// <summary>
        /// siteParent must not be null, because the new page's SiteID is read from siteParent.ID.
        /// </summary>
        public static PageEntity CreatePage(SiteEntity siteParent, long lngID, string strPath)
        {
            return new PageEntity()
            {
                ID = lngID,
                SiteID = siteParent.ID,
                Path = strPath,
                DateCreated = DateTime.Now
            };
        }

        internal static PageEntity UpdateEntity(PageLE dto, PageEntity entity)
        {
            entity.Name             = dto.Name;
            entity.Description      = dto.Description;
            entity.Rating           = dto.Rating;
            entity.BrowserID        = dto.BrowserID;
            entity.OpenMode         = dto.OpenMode;
            entity.DateExpires      = dto.DateExpires;
            entity.DateLastClick    = dto.DateLastClick;
            return entity;
        }
        #endregion

        #region SiteOnline (Entity) ConverstionStorage
        internal static SiteOnlineLE UpdateDTO(SiteOnlineEntity entity, SiteOnlineLE dto)
        {
            dto.OnlineStatus    = entity.OnlineStatus;
            dto.URL             = entity.URL;
            dto.Name            = entity.Name;
            return dto;
        }

        /// <summary>
        /// URL and Name stay unset until UpdateEntity copies them from a DTO.
        /// </summary>
        public static SiteOnlineEntity CreateSiteOnline(SiteEntity site, long pageID)
        {
            return new SiteOnlineEntity()
            {
                PageID = pageID,
                SiteID = site.ID,
                OnlineStatus = OnlineState.Not_Checked_Yet,
                DateCreated = DateTime.Now
            };
        }

        /// <summary>
        /// Keys and DateCreated are kept; only status, URL and Name are overwritten.
        /// </summary>
        internal static SiteOnlineEntity UpdateEntity(SiteOnlineLE dto, SiteOnlineEntity entity)
        {
            entity.OnlineStatus = dto.OnlineStatus;
            entity.URL          = dto.URL;
            entity.Name         = dto.Name;
            return entity;
        }
        #endregion

        #region PageOnline (Entity) ConverstionStorage
        internal static PageOnlineLE UpdateDTO(PageOnlineEntity entity, PageOnlineLE dto)
        {
            dto.OnlineStatus    = entity.OnlineStatus;
            dto.Path            = entity.Path;
            dto.Name            = entity.Name;
            dto.Description     = entity.Description;
            dto.DatePublished   = entity.DatePublished;
            // A null or empty stored MIME string gives a null ContentType instead of being parsed.
            dto.ContentType     = string.IsNullOrEmpty(entity.MIMEType) ? null : MIMEType.Parse(entity.MIMEType);
            dto.HTTPResponseCode= entity.HTTPResponseCode;
            dto.LoadTime        = entity.LoadTime;
            dto.DateLastCheck   = entity.DateLastCheck;
            return dto;
        }

        /// <summary>
        /// Both SiteID and PageID come from page, so page must already have its ID and SiteID set.
        /// </summary>
        public static PageOnlineEntity CreatePageOnline(PageEntity page)
        {
            return new PageOnlineEntity()
            {
                SiteID = page.SiteID,
                PageID = page.ID,
                OnlineStatus = OnlineState.Not_Checked_Yet,
                DateCreated = DateTime.Now
            };
        }

        internal static PageOnlineEntity UpdateEntity(PageOnlineLE dto, PageOnlineEntity entity)
        {
            entity.OnlineStatus     = dto.OnlineStatus;
            entity.Path             = dto.Path;
            entity.Name             = dto.Name;
            entity.Description      = dto.Description;
            entity.DatePublished    = dto.DatePublished;
            entity.MIMEType         = dto.ContentType?.ToString();
            entity.HTTPResponseCode = dto.HTTPResponseCode;
            entity.LoadTime         = dto.LoadTime;
            entity.DateLastCheck    = dto.DateLastCheck;
            return entity;
        }
        #endregion
    }
}
