/*
 * Result shape for a tag listing: identity, name, display color, the number of links carrying the
 * tag, and tag and link modification times.
 */
using System;

namespace VelriTro.Storage.Persistence.Model.View
{
    public class TagViewConstruct
    {
        public Guid ID { get; set; }
        public string Name { get; set; }
        public int DisplayColor { get; set; }
        public int LinkCount { get; set; }
        public DateTime? TagModified { get; set; }
        public DateTime? LinkModified { get; set; }
    }
}
