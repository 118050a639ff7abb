/*
 * Describes a TagPage link row that attaches a tag to a page, keyed by the tag GUID and the page's
 * numeric ID.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using WelmeLio.Core.Data.Model.Attributes;
using WelmeLio.Core.Data.Model.Interfaces.Lifetime;

namespace VelriTro.Storage.Persistence.Model.Table
{
    [Table("TagPage")]
    public class TagPageEntity : ITrackItem
    {
        [Key]
        public Guid TagID { get; set; }

        /// <summary>
        /// Carries the Lookup index name, as PageID does in FolderPage.
        /// </summary>
        [Key]
        [Index("Lookup")]
        public long PageID { get; set; }

        public DateTime DateCreated { get; set; }

        public DateTime? DateModified { get; set; }
    }
}
