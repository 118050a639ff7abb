using System;
using VelriTro.Storage.Contract.Constant;
using VelriTro.Storage.Contract.Interface.Common;
using VelriTro.Storage.Contract.Model.Storage;
using VelriTro.Storage.Persistence.Helper;
using VelriTro.Storage.Persistence.Model.Table;

namespace VelriTro.Storage.Persistence.Mapper
{
    /// <summary>
    /// Builds and fills the PageLog, PageNote, OnlineContent, OnlineImage, OnlineMeta and Setting
    /// entities tied to a page. Create methods set only identifying fields and DateCreated;
    /// UpdateEntity methods copy only the editable values.
    /// </summary>
    public static class OnlineMapper
    {
        /// <summary>
        /// Convert a PageLogEntity into a PageLog object.
        /// </summary>
        /// <param name="linkUrl">The link URL component of the key</param>
        /// <param name="entity">The entity to convert</param>
        /// <returns>the newly populated PageLog</returns>
        internal static PageLog ToDTO(ILinkID linkUrl, PageLogEntity entity)
        {
            if (entity == null)
            {
                return null;
            }
            // The PageLog key comes from linkUrl, not from entity.PageID, so the caller must pass
            // the link the entity was loaded for.
            return new PageLog(linkUrl)
            {
                DateCreated = entity.DateCreated,
                Type = entity.EntryType,
                Entry = entity.Entry
            };
        }

        /// <summary>
        /// All values for the PageLogEntity are set here.
        /// </summary>
        /// <param name="lngPageID">The unique PageID of the data that the log is about.</param>
        /// <param name="logType">Whether this is informational, a warning, an error.</param>
        /// <param name="logEntry">The content of the log entry.</param>
        /// <returns>the newly constructed PageLogEntity</returns>
        public static PageLogEntity CreateLog(long lngPageID, LinkLogType logType, string logEntry)
        {
            // DateCreated is local time, taken when the entity is built, not when it is saved.
            return new PageLogEntity
            {
                PageID = lngPageID,
                EntryType = logType,
                DateCreated = DateTime.Now,
                Entry = logEntry
            };
        }

        /// <summary>
        /// Convert a PageNoteEntity into a PageNote object.
        /// </summary>
        /// <param name="linkUrl">The LinkURL to find this Page</param>
        /// <param name="entity">The entity to convert</param>
        /// <returns>the newly populated PageNote</returns>
        internal static PageNote ToDTO(ILinkID linkUrl, PageNoteEntity entity)
        {
            if (entity == null)
            {
                return null;
            }

            // This overload keys the note on the caller's linkUrl. The overload below keys it on
            // the stored PageID instead.
            return new PageNote(linkUrl)
            {
                Note = entity.Note,
                NoteSecret = entity.NoteSecret,
            };
        }

        /// <summary>
        /// Convert a PageNoteEntity into a PageNote object.
        /// </summary>
        /// <param name="entity">The entity to convert</param>
        /// <returns>the newly populated PageNote</returns>
        internal static PageNote ToDTO(PageNoteEntity entity)
        {
            if (entity == null)
            {
                return null;
            }

            // Used when no ILinkID is at hand. The note is keyed only on the row's PageID.
            return new PageNote(entity.PageID)
            {
                Note = entity.Note,
                NoteSecret = entity.NoteSecret,
            };
        }

        /// <summary>
        /// All values for the PageNoteEntity are set here.
        /// </summary>
        /// <param name="lngPageID">The unique PageID of the data that the note is about.</param>
        /// <returns>the newly constructed PageNoteEntity</returns>
        public static PageNoteEntity CreateNote(long lngPageID)
        {
            return new PageNoteEntity()
            {
                PageID = lngPageID,
                DateCreated = DateTime.Now
            };
        }

        /// <summary>
        /// Get a PageNoteEntity with the values from a PageNote object.
        /// </summary>
        /// <param name="dto">The PageNote object to pull the values from</param>
        /// <param name="entity">The entity to populate</param>
        /// <returns>the newly populated PageNoteEntity</returns>
        internal static PageNoteEntity UpdateEntity(PageNote dto, PageNoteEntity entity)
        {
            // Empty strings and zero-length secrets are stored as null, so "no note" has one
            // stored form. Reading back gives null, never an empty value.
            entity.Note = string.IsNullOrEmpty(dto.Note) ? null : dto.Note;
            entity.NoteSecret = dto.NoteSecret == null || dto.NoteSecret.Length == 0 ? null : dto.NoteSecret;
            return entity;
        }

        /// <summary>
        /// Convert a OnlineContentEntity into a OnlineContent object.
        /// </summary>
        /// <param name="linkUrl">The link URL component of the key</param>
        /// <param name="entity">The entity to convert</param>
        /// <returns>the newly populated OnlineContent</returns>
        internal static OnlineContent ToDTO(ILinkID linkUrl, OnlineContentEntity entity)
        {
            if (entity == null)
            {
                return null;
            }

            // ContentHTML is stored gzip-compressed and is expanded here. It must stay paired with
            // StringToGzipByteArray in UpdateEntity, or stored content becomes unreadable.
            return new OnlineContent(linkUrl)
                       {
                           ContentType = entity.ContentType,
                           Status = entity.Status,
                           ContentHTML = DataHelper.GzipByteArrayToString(entity.ContentHTML),
                       };
        }

        /// <summary>
        /// All values for the OnlineContentEntity are set here.
        /// </summary>
        /// <param name="lngPageID">The unique PageID of the data that the Online Content is about.</param>
        /// <returns>the newly constructed OnlineContentEntity</returns>
        public static OnlineContentEntity CreateContent(long lngPageID)
        {
            return new OnlineContentEntity()
                       {
                           PageID = lngPageID,
                           DateCreated = DateTime.Now
                       };
        }

        /// <summary>
        /// Use the values in the WL entity to set the values in the DB entity.
        /// </summary>
        /// <param name="dto">The WL entity to pull the values from.</param>
        /// <param name="entity">The DB entity to update.</param>
        /// <returns>The updated entity.</returns>
        internal static OnlineContentEntity UpdateEntity(OnlineContent dto, OnlineContentEntity entity)
        {
            entity.ContentType = dto.ContentType;
            entity.Status = dto.Status;
            // Compresses before storing. The column holds gzip bytes, not text.
            entity.ContentHTML = DataHelper.StringToGzipByteArray(dto.ContentHTML);
            return entity;
        }

        /// <summary>
        /// Use the values in the DB entity to set the values in the WL entity.
        /// </summary>
        /// <param name="entity">The DB entity to pull the values from.</param>
        /// <returns>The new entity.</returns>
        internal static OnlineImage ToDTO(this OnlineImageEntity entity)
        {
            if (entity == null)
                return null;

            // An OnlineImage is identified only by its stored Path. PageID is not carried into the
            // object.
            return new OnlineImage(entity.Path)
                       {
                           ImageType = entity.ImageType,
                           ImageStatus = entity.ImageStatus,
                           Image = entity.Image,
                       };
        }

        /// <summary>
        /// All values for the OnlineImageEntity are set here.
        /// </summary>
        /// <param name="linkID">The ILinkID for this image.</param>
        /// <param name="imageData">The image file content.</param>
        /// <returns>the newly constructed OnlineImageEntity</returns>
        public static OnlineImageEntity CreateOnlineImage(this ILinkID linkID, byte[] imageData = null)
        {
            // The status comes from whether data was passed. Null gives NotDownloaded; any
            // non-null array, even an empty one, gives Downloaded.
            return new OnlineImageEntity()
                       {
                           PageID = linkID.PageID,
                           Path = linkID.FullPath,
                           DateCreated = DateTime.Now,
                           ImageStatus = imageData == null ? ImageOnlineState.NotDownloaded : ImageOnlineState.Downloaded,
                           Image = imageData
                       };
        }

        /// <summary>
        /// Use the WL entity to set the values in the DB entity.
        /// </summary>
        /// <param name="dto">The WL entity to pull the values from.</param>
        /// <param name="entity">The DB entity to update.</param>
        /// <returns>The updated entity.</returns>
        internal static OnlineImageEntity UpdateEntity(OnlineImage dto, OnlineImageEntity entity)
        {
            // PageID and Path are set only at creation. An update changes the image data and
            // status but never moves the row to another link.
            entity.ImageType = dto.ImageType;
            entity.ImageStatus = dto.ImageStatus;
            entity.Image = dto.Image;
            return entity;
        }

        /// <summary>
        /// Convert a OnlineMetaEntity into a OnlineMeta object.
        /// </summary>
        /// <param name="linkUrl">The link URL component of the key</param>
        /// <param name="entity">The entity to convert</param>
        /// <returns>the newly populated OnlineMeta</returns>
        internal static OnlineMeta ToDTO(ILinkID linkUrl, OnlineMetaEntity entity)
        {
            if (entity == null)
            {
                return null;
            }

            return new OnlineMeta(linkUrl)
                       {
                           MetaID = entity.MetaID,
                           Item = entity.Item,
                           Type = entity.Type,
                           Value = entity.Value,
                           DateCreated = entity.DateCreated,
                       };
        }

        /// <summary>
        /// All values for the OnlineMetaEntity are set here.
        /// </summary>
        /// <param name="lngPageID">The unique PageID of the data that the Online Meta is about.</param>
        /// <param name="strMetaID">The identifier of the meta entry.</param>
        /// <param name="intIndex">The item index of the meta entry.</param>
        /// <returns>the newly constructed OnlineMetaEntity</returns>
        public static OnlineMetaEntity CreateMeta(long lngPageID, string strMetaID, int intIndex)
        {
            // PageID, MetaID and Item are set only here. UpdateEntity below changes only Type and
            // Value.
            return new OnlineMetaEntity()
                       {
                           PageID = lngPageID,
                           MetaID = strMetaID,
                           Item = intIndex,
                           DateCreated = DateTime.Now,
                       };
        }

        /// <summary>
        /// Get a OnlineMetaEntity with the values from a OnlineMeta object.
        /// </summary>
        /// <param name="dto">The OnlineMeta object to pull the values from</param>
        /// <param name="entity">The entity to populate</param>
        /// <returns>the newly populated OnlineMetaEntity</returns>
        internal static OnlineMetaEntity UpdateEntity(OnlineMeta dto, OnlineMetaEntity entity)
        {
            // MetaID and Item are left as created, so an update cannot turn one meta entry into
            // another.
            entity.Type = dto.Type;
            entity.Value = dto.Value;
            return entity;
        }

        /// <summary>
        /// Only Type, Name and DateCreated are set. No update method exists here for settings.
        /// </summary>
        public static SettingEntity CreateSetting(string strType, string strName)
        {
            return new SettingEntity()
                       {
                           Type = strType,
                           Name = strName,
                           DateCreated = DateTime.Now,
                       };
        }
    }
}
