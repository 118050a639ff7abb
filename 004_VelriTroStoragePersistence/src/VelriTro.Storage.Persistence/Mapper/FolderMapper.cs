/*
 * Converts between the Folder storage entity and the Folder contract DTO, and builds FolderPage
 * rows that link a folder to a page. ToDTO and UpdateDTO copy ID, ParentID, Name and Depth
 * outward. ToEntity gives a new entity a fresh Guid and a creation time, then UpdateEntity copies
 * the editable fields. The entity's ID and DateCreated are therefore never taken from the DTO.
 */
using System;
using VelriTro.Storage.Contract.Model.Storage;
using VelriTro.Storage.Persistence.Helper;
using VelriTro.Storage.Persistence.Model.Table;

namespace VelriTro.Storage.Persistence.Mapper
{
    internal static class FolderMapper
    {
        internal static Folder ToDTO(this FolderEntity entity)
        {
            if (entity == null)
            {
                return null;
            }

            return UpdateDTO(entity, new Folder());
        }

        /// <summary>
        /// A null entity returns null and leaves dto unchanged; a non-null dto is filled in place
        /// and returned, so callers can reuse an existing object.
        /// </summary>
        internal static Folder UpdateDTO(FolderEntity entity, Folder dto)
        {
            if (entity == null)
            {
                return null;
            }

            dto.ID = entity.ID;
            dto.ParentID = entity.ParentID;
            dto.Name = entity.Name;
            dto.Depth = entity.Depth;
            return dto;
        }

        internal static FolderEntity ToEntity(Folder dto)
        {
            var entity = new FolderEntity()
            {
                ID = Guid.NewGuid(),
                DateCreated = DateTime.Now
            };

            return UpdateEntity(dto, entity);
        }

        /// <summary>
        /// Copies only ParentID, Name and Depth, leaving ID and DateCreated as they are; dto and
        /// entity must not be null.
        /// </summary>
        internal static FolderEntity UpdateEntity(Folder dto, FolderEntity entity)
        {
            entity.ParentID = dto.ParentID;
            entity.Name = dto.Name;
            entity.Depth = dto.Depth;
            return entity;
        }

        #region FolderPageEntity
        /// <summary>
        /// Only the link row's creation time is set here; the folder and page keys come from
        /// UpdateEntity.
        /// </summary>
        public static FolderPageEntity CreateEntity(Guid guidFolderID, long lngPageID)
        {
            var entity = new FolderPageEntity()
            {
                DateCreated = DateTime.Now
            };

            return UpdateEntity(guidFolderID, lngPageID, entity);
        }

        internal static FolderPageEntity UpdateEntity(Guid guidFolderID, long lngPageID, FolderPageEntity entity)
        {
            entity.FolderID = guidFolderID;
            entity.PageID = lngPageID;
            return entity;
        }
        #endregion  
    }
}
