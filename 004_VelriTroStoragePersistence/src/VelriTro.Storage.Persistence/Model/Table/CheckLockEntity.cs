/*
 * Describes a CheckLock row pairing a one-character entity code with a numeric lock ID.
 */
namespace VelriTro.Storage.Persistence.Model.Table
{
    using WelmeLio.Core.Data.Model.Attributes;
    using System.ComponentModel.DataAnnotations;
    using System.ComponentModel.DataAnnotations.Schema;

    [Table("CheckLock")]
    public class CheckLockEntity
    {
        /// <summary>
        /// Required and at most one character; it shares the Lookup index name with LockID.
        /// </summary>
        [Required]
        [MaxLength(1)]
        [Index("Lookup")]
        public string LockEntity { get; set; }

        [Index("Lookup")]
        public long LockID { get; set; }
    }
}
