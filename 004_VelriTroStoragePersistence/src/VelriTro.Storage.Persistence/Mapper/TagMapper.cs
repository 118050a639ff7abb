/*
 * Converts between TagEntity and the Tag DTO and builds TagPage rows that link a tag to a page,
 * following the same pattern as FolderMapper. ToEntity gives a new tag a fresh Guid and a creation
 * time before UpdateEntity copies Name and DisplayColor. As a result, an entity's ID is never
 * taken from the DTO.
 */
using System;
using VelriTro.Storage.Contract.Model.Storage;
using VelriTro.Storage.Persistence.Helper;
using VelriTro.Storage.Persistence.Model.Table;

namespace VelriTro.Storage.Persistence.Mapper
{
    internal static class TagMapper
    {
        internal static Tag ToDTO(this TagEntity entity)
        {
            if (entity == null)
            {
                return null;
            }

            return UpdateDTO(entity, new Tag());
        }

        /// <summary>
        /// A null entity returns null and leaves dto unchanged; otherwise ID, Name and DisplayColor
        /// are written onto the given dto.
        /// </summary>
        internal static Tag UpdateDTO(TagEntity entity, Tag dto)
        {
            if (entity == null)
            {
                return null;
            }

            dto.ID = entity.ID;
            dto.Name = entity.Name;
            dto.DisplayColor = entity.DisplayColor;

            return dto;
        }

        internal static TagEntity ToEntity(Tag dto)
        {
            var entity = new TagEntity()
            { 
                ID = Guid.NewGuid(),
                DateCreated = DateTime.Now
            };

            return UpdateEntity(dto, entity);
        }

        /// <summary>
        /// ID and DateCreated are kept as they are, so this is also used to apply edits to an
        /// existing row.
        /// </summary>
        internal static TagEntity UpdateEntity(Tag dto, TagEntity entity)
        {
            entity.Name             = dto.Name;
            entity.DisplayColor     = dto.DisplayColor;
            return entity;
        }

        #region TagPageEntity
        /// <summary>
        /// Sets only the creation time here; UpdateEntity supplies the tag and page keys that make
        /// up the link.
        /// </summary>
        public static TagPageEntity CreateEntity(Guid guidTagID, long lngPageID)
        {
            var entity = new TagPageEntity()
            {
                DateCreated = DateTime.Now
            };

            return UpdateEntity(guidTagID, lngPageID, entity);
        }

        internal static TagPageEntity UpdateEntity(Guid guidTagID, long lngPageID, TagPageEntity entity)
        {
            entity.TagID = guidTagID;
            entity.PageID = lngPageID;
            return entity;
        }
        #endregion  
    }
}
