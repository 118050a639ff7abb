/*
 * Describes a Folder row: a GUID-keyed folder with a required name of up to 100 characters, a
 * parent GUID, a depth, and creation and modification times.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using WelmeLio.Core.Data.Model.Attributes;
using WelmeLio.Core.Data.Model.Interfaces.Lifetime;

namespace VelriTro.Storage.Persistence.Model.Table
{
    [Table("Folder")]
    public class FolderEntity : ITrackItem
    {
        [Key]
        public Guid ID { get; set; }

        public Guid ParentID { get; set; }

        [Required]
        [MaxLength(100)]
        public string Name { get; set; }

        public int Depth { get; set; }

        public DateTime DateCreated { get; set; }

        /// <summary>
        /// Nullable, so a row that was never modified can leave it unset.
        /// </summary>
        public DateTime? DateModified { get; set; }
    }
}
