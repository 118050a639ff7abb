/*
 * Describes an OnlineImage row storing an image's path, type, download state and raw bytes for a
 * page; OnlineMapper.CreateOnlineImage builds new rows from a link.
 */
using VelriTro.Storage.Contract.Constant;

namespace VelriTro.Storage.Persistence.Model.Table
{
    using WelmeLio.Core.Data.Model.Attributes;
    using System;
    using System.ComponentModel;
    using System.ComponentModel.DataAnnotations;
    using System.ComponentModel.DataAnnotations.Schema;

    [Table("OnlineImage")]
    public class OnlineImageEntity : WelmeLio.Core.Data.Model.Interfaces.Lifetime.ITrackItem
    {
        [Key]
        [Index("Lookup")]
        public long PageID { get; set; }

        /// <summary>
        /// Set from the link's FullPath when the row is created.
        /// </summary>
        public string Path { get; set; }

        [Index("Lookup")]
        public OnlineImageType ImageType { get; set; }

        /// <summary>
        /// CreateOnlineImage sets NotDownloaded when its image bytes are null, and Downloaded
        /// otherwise.
        /// </summary>
        [DefaultValue(ImageOnlineState.NotDownloaded)]
        public ImageOnlineState ImageStatus { get; set; }

        public Byte[] Image { get; set; }

        public DateTime DateCreated { get; set; }

        public DateTime? DateModified { get; set; }
    }
}
