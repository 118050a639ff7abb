/*
 * Describes a PageLog row holding a typed log entry about a page; OnlineMapper.CreateLog stamps
 * DateCreated with the local DateTime.Now.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using WelmeLio.Core.Data.Model.Attributes;
using WelmeLio.Core.Data.Model.Interfaces.Lifetime;
using VelriTro.Storage.Contract.Constant;

namespace VelriTro.Storage.Persistence.Model.Table
{

    [Table("PageLog")]
    public class PageLogEntity : ITrackItem
    {
        /// <summary>
        /// Carries the Lookup index name and is not marked as a key, so many log rows can share one
        /// page ID.
        /// </summary>
        [Index("Lookup")]
        public long PageID { get; set; }

        [DefaultValue(LinkLogType.Information)]
        public LinkLogType EntryType { get; set; }

        [DataType(DataType.Text)]
        public string Entry { get; set; }

        public DateTime DateCreated { get; set; }

        public DateTime? DateModified { get; set; }
    }
}
