/*
 * Describes a PageOnline row recording what was last observed about a page online: its
 * reachability state, path, name, description, publish date, HTTP response, MIME type and load
 * time.
 */
using VelriTro.Storage.Contract.Constant;

namespace VelriTro.Storage.Persistence.Model.Table
{
    using WelmeLio.Core.Data.Model.Interfaces.Lifetime;
    using System;
    using System.ComponentModel;
    using System.ComponentModel.DataAnnotations;
    using System.ComponentModel.DataAnnotations.Schema;
    using System.Net;

    [Table("PageOnline")]
    public class PageOnlineEntity : ITrackItem
    {
        /// <summary>
        /// PageID and SiteID are both marked as keys, the same pair that the Page table uses.
        /// </summary>
        [Key]
        public long PageID { get; set; }

        [Key]
        public long SiteID { get; set; }

        [DefaultValue(OnlineState.NoAccess)]
        public OnlineState OnlineStatus { get; set; }

        [MaxLength(512)]
        public string Path { get; set; }

        [MaxLength(255)]
        public string Name { get; set; }

        [MaxLength(1024)]
        public string Description { get; set; }

        public DateTime? DatePublished { get; set; }

        /// <summary>
        /// Nullable, so a row can exist without any response; values use System.Net.HttpStatusCode,
        /// such as 404 for NotFound.
        /// </summary>
        public HttpStatusCode? HTTPResponseCode { get; set; }

        public string MIMEType { get; set; }

        public long? LoadTime { get; set; }

        public DateTime? DateLastCheck { get; set; }

        public DateTime DateCreated { get; set; }
        public DateTime? DateModified { get; set; }
    }
}
