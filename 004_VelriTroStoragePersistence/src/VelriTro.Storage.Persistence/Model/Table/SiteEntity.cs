using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using WelmeLio.Core.Data.Model.Interfaces.Lifetime;

namespace VelriTro.Storage.Persistence.Model.Table
{
    /// <summary>
    /// Provides details for a specific site owned by a person or organization.
    /// </summary>
    [Table("Site")]
    public class SiteEntity : ITrackItem
    {
        /// <summary>
        /// Gets or sets the unique identifier.
        /// </summary>
        /// <value>The site identifier.</value>
        [Key]
        public long ID { get; set; }

        /// <summary>
        /// Gets or sets the path by which this Site is known
        /// on the internet; an organization, wiki, digital or online informational resource such as a portal.
        /// </summary>
        /// <value>The path.</value>
        [Required]
        [MaxLength(255)]
        public string Path { get; set; }

        /// <summary>
        /// Gets or sets the description.
        /// </summary>
        /// <value>The description.</value>
        [MaxLength(1024)]
        public string Description { get; set; }

        /// <summary>
        /// Rating is nullable, so a missing rating stays distinct from zero; Page.Rating has the
        /// same shape.
        /// </summary>
        public int? Rating { get; set; }

        /// <summary>
        /// DateCreated always holds a value because its type is not nullable, while DateModified
        /// may be null.
        /// </summary>
        public DateTime DateCreated { get; set; }

        public DateTime? DateModified { get; set; }
    }
}
