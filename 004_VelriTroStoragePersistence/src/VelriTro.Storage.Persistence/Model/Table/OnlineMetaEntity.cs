/*
 * Describes an OnlineMeta row: one typed metadata value for a page, keyed by page ID, a meta
 * identifier of up to 20 characters and an item index.
 */
using VelriTro.Storage.Contract.Constant;

namespace VelriTro.Storage.Persistence.Model.Table
{
    using WelmeLio.Core.Data.Model.Interfaces.Lifetime;
    using System;
    using System.ComponentModel;
    using System.ComponentModel.DataAnnotations;
    using System.ComponentModel.DataAnnotations.Schema;

    [Table("OnlineMeta")]
    public class OnlineMetaEntity : ITrackItem
    {
        [Key]
        public long PageID { get; set; }

        [Key]
        [MaxLength(20)]
        public string MetaID { get; set; }

        /// <summary>
        /// Lets one MetaID hold several values for the same page, such as items 0 and 1.
        /// </summary>
        [Key]
        [DefaultValue(0)]
        public int Item { get; set; }

        public OnlineMetaType Type { get; set; }

        public string Value { get; set; }

        public DateTime DateCreated { get; set; }

        public DateTime? DateModified { get; set; }
    }
}
