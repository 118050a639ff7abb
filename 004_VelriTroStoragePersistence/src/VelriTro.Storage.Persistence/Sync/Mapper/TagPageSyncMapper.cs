/*
 * Converts tag-page link rows to and from their sync DTOs; ToDTO reports a set DateDeleted as
 * Deleted, and ToEntity fills a new entity through UpdateEntity.
 */
using VelriTro.Storage.Contract.Model.Sync;
using VelriTro.Storage.Persistence.Model.Table;

namespace VelriTro.Storage.Persistence.Sync.Mapper
{
    internal static class TagPageSyncMapper
    {
        internal static TagPageSync ToDTO(TagPageEntity entity)
        {
            return new TagPageSync()
            {
                TagID = entity.TagID,
                PageID = entity.PageID,
                Deleted = entity.DateDeleted.HasValue,
                ServerVersion = entity.ServerVersion
            };
        }

        internal static TagPageEntity ToEntity(TagPageSync dto)
        {
            return UpdateEntity(dto, new TagPageEntity());
        }

        internal static TagPageEntity UpdateEntity(TagPageSync dto, TagPageEntity entity)
        {
            // Both keys are rewritten, so the entity passed in takes the DTO's TagID and PageID.
            // ClientVersion 0 marks it as matching the server.
            entity.TagID = dto.TagID;
            entity.PageID = dto.PageID;
            entity.ServerVersion = dto.ServerVersion;
            entity.ClientVersion = 0;
            return entity;
        }
    }
}
