/*
 * Maps the LocationMeta table, which stores a text layout for each location and is keyed jointly
 * by location type and location GUID.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

using WelmeLio.Core.Data.Model.Attributes;
using WelmeLio.Core.Data.Model.Interfaces.Lifetime;
using VelriTro.Storage.Contract.Constant;

namespace VelriTro.Storage.Persistence.Model.Table
{
    [Table("LocationMeta")]
    public class LocationMetaEntity : ITrackItem
    {
        /// <summary>
        /// Two [Key] attributes form a composite key, so one GUID can have a separate layout row
        /// for each LocationType.
        /// </summary>
        [Key]
        public LocationType LocationType { get; set; }

        [Key]
        public Guid LocationID { get; set; }

        [DataType(DataType.Text)]
        public string Layout { get; set; }

        public DateTime DateCreated { get; set; }
        public DateTime? DateModified { get; set; }
    }
}
