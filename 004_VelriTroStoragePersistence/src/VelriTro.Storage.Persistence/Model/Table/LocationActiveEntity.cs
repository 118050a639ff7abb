/*
 * Maps the LocationActive table, holding one row per folder keyed by FolderID. Each row records
 * where the folder's contents come from (source type, path and free-text configuration), when the
 * source was last checked, when it is next due, and its current status.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

using WelmeLio.Core.Data.Model.Interfaces.Lifetime;
using VelriTro.Storage.Contract.Constant;

namespace VelriTro.Storage.Persistence.Model.Table
{
    [Table("LocationActive")]
    public class LocationActiveEntity : ITrackItem
    {
        [Key]
        public Guid FolderID { get; set; }

        /// <summary>
        /// DefaultValue is only metadata and does not assign the property, so a new instance still
        /// holds the enum's zero value until it is set.
        /// </summary>
        [DefaultValue(ActiveLocationType.AutoFiler)]
        public ActiveLocationType SourceType { get; set; }

        [MaxLength(255)]
        public string SourcePath { get; set; }

        [DataType(DataType.Text)]
        public string Configuration { get; set; }

        public DateTime? LastChecked { get; set; }
        public DateTime? NextCheck { get; set; }

        [DefaultValue(ActiveLocationState.Normal)]
        public ActiveLocationState SourceStatus { get; set; }

        public DateTime DateCreated { get; set; }
        public DateTime? DateModified { get; set; }
    }
}
