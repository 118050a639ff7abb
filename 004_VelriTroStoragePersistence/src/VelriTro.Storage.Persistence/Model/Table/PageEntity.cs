/*
 * Describes a Page row: a page's path within a site along with its name, description, optional
 * rating, browser ID, open mode, expiry and last-click dates.
 */
using VelriTro.Storage.Contract.Constant;

namespace VelriTro.Storage.Persistence.Model.Table
{
    using System;
    using System.ComponentModel;
    using System.ComponentModel.DataAnnotations;
    using System.ComponentModel.DataAnnotations.Schema;
    using WelmeLio.Core.Data.Model.Interfaces.Lifetime;

    [Table("Page")]
    public class PageEntity : ITrackItem
    {
        /// <summary>
        /// ID and SiteID are both marked as keys, so the pair identifies a row.
        /// </summary>
        [Key]
        public long ID { get; set; }

        [Key]
        public long SiteID { get; set; }

        /// <summary>
        /// Required and capped at 512 characters; Name, Description and BrowserID are optional,
        /// each with its own length limit.
        /// </summary>
        [Required]
        [MaxLength(512)]
        public string Path { get; set; }

        [MaxLength(100)]
        public string Name { get; set; }

        [MaxLength(1024)]
        public string Description { get; set; }

        public int? Rating { get; set; }

        [MaxLength(50)]
        public string BrowserID { get; set; }

        [DefaultValue(LinkOpenMode.Default)]
        public LinkOpenMode OpenMode { get; set; }

        public DateTime? DateExpires { get; set; }

        public DateTime? DateLastClick { get; set; }

        public DateTime DateCreated { get; set; }

        public DateTime? DateModified { get; set; }
    }
}
