/*
 * Maps the AutoFiler table as a GUID-keyed name/value row with a creation time and an optional
 * modification time.
 */
using WelmeLio.Core.Data.Model.Interfaces.Lifetime;
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace VelriTro.Storage.Persistence.Model.Table
{
    [Table("AutoFiler")]
    public class AutoFilerEntity : ITrackItem
    {
        [Key, Required]
        public Guid ID { get; set; }

        [Required, MaxLength(100)]
        public string Name { get; set; }

        /// <summary>
        /// Marked as text with no length cap, unlike the 100-character Name.
        /// </summary>
        [DataType(DataType.Text)]
        public string Value { get; set; }

        public DateTime DateCreated { get; set; }
        public DateTime? DateModified { get; set; }
    }
}
