/*
 * Holds the fields shared by roots and bookmarks; children holds further Bookmark objects, so
 * entries nest into a tree of any depth.
 */
namespace VelriTro.Storage.Chrome.Contract.Model.Common
{
    using System.Collections.Generic;

    public class BookmarkHolder
    {
        public string id { get; set; }
        public string type { get; set; }
        public string name { get; set; }
        /// <summary>
        /// Nullable, so an absent timestamp can be null instead of 0.
        /// </summary>
        public long? date_added { get; set; }
        public long? date_modified { get; set; }
        public List<Bookmark> children { get; set; }
    }
}
