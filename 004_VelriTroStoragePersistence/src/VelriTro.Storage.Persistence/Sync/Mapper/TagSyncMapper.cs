/*
 * Converts tag rows to and from their sync DTOs. ToDTO reports a set DateDeleted as Deleted;
 * ToEntity sets the ID once and lets UpdateEntity copy the name, the color and the server version.
 */
using VelriTro.Storage.Contract.Model.Sync;
using VelriTro.Storage.Persistence.Model.Table;

namespace VelriTro.Storage.Persistence.Sync.Mapper
{
    internal static class TagSyncMapper
    {
        internal static TagSync ToDTO(TagEntity entity)
        {
            return new TagSync()
            {
                ID = entity.ID,
                Name = entity.Name,
                DisplayColor = entity.DisplayColor,
                Deleted = entity.DateDeleted.HasValue,
                ServerVersion = entity.ServerVersion
            };
        }

        internal static TagEntity ToEntity(TagSync dto)
        {
            TagEntity entity = new TagEntity()
            {
                ID = dto.ID
            };
            return UpdateEntity(dto, entity);
        }

        internal static TagEntity UpdateEntity(TagSync dto, TagEntity entity)
        {
            // ID is left alone here, so a fetched row keeps its key. ClientVersion 0 marks it as
            // in step with the server.
            entity.Name = dto.Name;
            entity.DisplayColor = dto.DisplayColor;
            entity.ServerVersion = dto.ServerVersion;
            entity.ClientVersion = 0;
            return entity;
        }
    }
}
