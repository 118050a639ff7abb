using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using WelmeLio.Core.Data.Model.Interfaces.Lifetime;

namespace VelriTro.Storage.Persistence.Model.Table
{
    /// <summary>
    /// This class uses a "type.name" unique identifier where the Type acts like a schema. This allows
    /// unique entity names without having to resort to a "parent" table.
    /// </summary>
    [Table("Setting")]
    public class SettingEntity : ITrackItem
    {
        /// <summary>
        /// The "GENERAL" default is metadata only, so Type must be assigned explicitly. It is
        /// limited to 10 characters, so "GENERAL" (7) fits.
        /// </summary>
        [Key]
        [Required]
        [MaxLength(10)]
        [DefaultValue("GENERAL")]
        public string Type { get; set; }

        [Key]
        [Required]
        [MaxLength(100)]
        public string Name { get; set; }

        /// <summary>
        /// Value has no length cap.
        /// </summary>
        [DataType(DataType.Text)]
        public string Value { get; set; }

        public DateTime DateCreated { get; set; }

        public DateTime? DateModified { get; set; }
    }
}
