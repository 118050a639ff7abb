/*
 * Describes an OnlineContent row holding a page's fetched content, keyed by page ID together with
 * content type, so one page can hold one row per type.
 */
using VelriTro.Storage.Contract.Constant;

namespace VelriTro.Storage.Persistence.Model.Table
{
    using System;
    using System.ComponentModel;
    using System.ComponentModel.DataAnnotations;
    using System.ComponentModel.DataAnnotations.Schema;
    using WelmeLio.Core.Data.Model.Interfaces.Lifetime;

    [Table("OnlineContent")]
    public class OnlineContentEntity : ITrackItem
    {
        [Key]
        public long PageID { get; set; }

        [Key]
        [DefaultValue(LinkContentType.ContentMessage)]
        public LinkContentType ContentType { get; set; }

        [DefaultValue(LinkContentState.Pending)]
        public LinkContentState Status { get; set; }

        /// <summary>
        /// Holds gzip-compressed bytes: OnlineMapper fills it with DataHelper.StringToGzipByteArray
        /// and reads it back with DataHelper.GzipByteArrayToString.
        /// </summary>
        public Byte[] ContentHTML { get; set; }

        public DateTime DateCreated { get; set; }

        public DateTime? DateModified { get; set; }
    }
}
