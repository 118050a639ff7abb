/*
 * Describes a PageNote row, keyed by page ID alone, holding a text note and separate secret bytes.
 */
namespace VelriTro.Storage.Persistence.Model.Table
{
    using System;
    using System.ComponentModel.DataAnnotations;
    using System.ComponentModel.DataAnnotations.Schema;
    using WelmeLio.Core.Data.Model.Interfaces.Lifetime;

    [Table("PageNote")]
    public class PageNoteEntity : ITrackItem
    {
        [Key]
        public long PageID { get; set; }

        [DataType(DataType.Text)]
        public string Note { get; set; }

        /// <summary>
        /// OnlineMapper.UpdateEntity writes null here instead of an empty array, and does the same
        /// for an empty Note.
        /// </summary>
        public Byte[] NoteSecret { get; set; }

        public DateTime DateCreated { get; set; }

        public DateTime? DateModified { get; set; }
    }
}
