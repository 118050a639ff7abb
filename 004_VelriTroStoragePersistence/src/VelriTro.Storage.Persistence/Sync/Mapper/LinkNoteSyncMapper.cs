/*
 * Converts page notes to and from link-note sync DTOs, keyed by PageID. There is no delete date
 * here: a null Note is what marks a note deleted, both in ToDTO and in the storage queries.
 */
using VelriTro.Storage.Contract.Model.Sync;
using VelriTro.Storage.Persistence.Model.Table;

namespace VelriTro.Storage.Persistence.Sync.Mapper
{
    internal static class LinkNoteSyncMapper
    {
        internal static LinkNoteSync ToDTO(PageNoteEntity entity)
        {
            return new LinkNoteSync()
            {
                ID = entity.PageID,
                Note = entity.Note,
                Deleted = entity.Note == null,
                ServerVersion = entity.ServerVersion
            };
        }

        internal static PageNoteEntity ToEntity(LinkNoteSync dto)
        {
            PageNoteEntity entity = new PageNoteEntity()
            {
                PageID = dto.ID
            };
            return UpdateEntity(dto, entity);
        }

        internal static PageNoteEntity UpdateEntity(LinkNoteSync dto, PageNoteEntity entity)
        {
            // Copying a null Note therefore stores the note in its deleted state.
            entity.Note = dto.Note;
            entity.ServerVersion = dto.ServerVersion;
            entity.ClientVersion = 0;
            return entity;
        }
    }
}
