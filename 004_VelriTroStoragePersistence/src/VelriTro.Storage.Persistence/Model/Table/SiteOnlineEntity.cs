/*
 * Describes a SiteOnline row holding a site's reachability state, URL and name, keyed by page ID
 * together with site ID.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using WelmeLio.Core.Data.Model.Interfaces.Lifetime;
using VelriTro.Storage.Contract.Constant;

namespace VelriTro.Storage.Persistence.Model.Table
{
    [Table("SiteOnline")]
    public class SiteOnlineEntity : ITrackItem
    {
        /// <summary>
        /// DefaultValue(0) is only metadata; a new instance already starts at 0 as the default for
        /// long.
        /// </summary>
        [Key]
        [DefaultValue(0)]
        public long PageID { get; set; }

        [Key]
        public long SiteID { get; set; }

        [DefaultValue(OnlineState.NoAccess)]
        public OnlineState OnlineStatus { get; set; }

        [MaxLength(255)]
        public string URL { get; set; }

        [MaxLength(255)]
        public string Name { get; set; }

        public DateTime DateCreated { get; set; }
        public DateTime? DateModified { get; set; }
    }
}
