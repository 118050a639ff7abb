/*
 * Describes a Tag row: a GUID-keyed tag with a required name of up to 100 characters and an
 * integer display color.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using WelmeLio.Core.Data.Model.Interfaces.Lifetime;

namespace VelriTro.Storage.Persistence.Model.Table
{
    [Table("Tag")]
    public class TagEntity : ITrackItem
    {
        [Key]
        [Required]
        public Guid ID { get; set; }

        [Required]
        [MaxLength(100)]
        public string Name { get; set; }

        /// <summary>
        /// Held as a plain integer, with no range enforced here.
        /// </summary>
        public int DisplayColor { get; set; }

        public DateTime DateCreated { get; set; }

        public DateTime? DateModified { get; set; }
    }
}
