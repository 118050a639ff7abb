/*
 * Converts folder rows to and from their sync DTOs. ToDTO turns a set DateDeleted into the Deleted
 * flag; ToEntity sets only the ID itself and leaves every other field to UpdateEntity.
 */
using VelriTro.Storage.Contract.Model.Sync;
using VelriTro.Storage.Persistence.Model.Table;

namespace VelriTro.Storage.Persistence.Sync.Mapper
{
    internal static class FolderSyncMapper
    {
        internal static FolderSync ToDTO(FolderEntity entity)
        {
            return new FolderSync()
            {
                ID = entity.ID,
                ParentID = entity.ParentID,
                Name = entity.Name,
                Depth = entity.Depth,
                Deleted = entity.DateDeleted.HasValue,
                ServerVersion = entity.ServerVersion
            };
        }

        internal static FolderEntity ToEntity(FolderSync dto)
        {
            FolderEntity entity = new FolderEntity()
            {
                ID = dto.ID
            };
            return UpdateEntity(dto, entity);
        }

        internal static FolderEntity UpdateEntity(FolderSync dto, FolderEntity entity)
        {
            // ID is not touched here, so updating a fetched row keeps its key. Setting
            // ClientVersion to 0 marks the row as matching the server.
            entity.ParentID = dto.ParentID;
            entity.Name = dto.Name;
            entity.Depth = dto.Depth;
            entity.ServerVersion = dto.ServerVersion;
            entity.ClientVersion = 0;
            return entity;
        }
    }
}
