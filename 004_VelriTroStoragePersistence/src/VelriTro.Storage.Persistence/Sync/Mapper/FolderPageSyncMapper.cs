/*
 * Converts folder-page link rows to and from their sync DTOs. ToDTO turns a set DateDeleted into
 * the Deleted flag, and ToEntity fills a new entity through UpdateEntity, so both write paths
 * share one copy step.
 */
using VelriTro.Storage.Contract.Model.Sync;
using VelriTro.Storage.Persistence.Model.Table;

namespace VelriTro.Storage.Persistence.Sync.Mapper
{
    internal static class FolderPageSyncMapper
    {
        internal static FolderPageSync ToDTO(FolderPageEntity entity)
        {
            return new FolderPageSync()
            {
                FolderID = entity.FolderID,
                PageID = entity.PageID,
                Deleted = entity.DateDeleted.HasValue,
                ServerVersion = entity.ServerVersion
            };
        }

        internal static FolderPageEntity ToEntity(FolderPageSync dto)
        {
            return UpdateEntity(dto, new FolderPageEntity());
        }

        internal static FolderPageEntity UpdateEntity(FolderPageSync dto, FolderPageEntity entity)
        {
            entity.FolderID = dto.FolderID;
            entity.PageID = dto.PageID;
            entity.ServerVersion = dto.ServerVersion;
            // 0 marks the row as in step with the server; the storage classes treat a
            // ClientVersion above 0 as not yet pushed.
            entity.ClientVersion = 0;
            return entity;
        }
    }
}
