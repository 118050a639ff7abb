/*
 * Holds the three top-level folders, bookmark_bar, other and synced, each a BookmarkRoot.
 */
namespace VelriTro.Storage.Chrome.Contract.Model
{
    public class BookmarkRoots
    {
        public BookmarkRoot bookmark_bar { get; set; }
        public BookmarkRoot other { get; set; }
        public BookmarkRoot synced { get; set; }
    }
}
