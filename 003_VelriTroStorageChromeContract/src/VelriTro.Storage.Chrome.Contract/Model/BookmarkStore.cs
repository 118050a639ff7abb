/*
 * Top of the bookmark model: the roots plus a checksum string and a version number.
 */
namespace VelriTro.Storage.Chrome.Contract.Model
{
    public class BookmarkStore
    {
        public BookmarkRoots roots { get; set; }
        public string checksum { get; set; }
        public int version { get; set; }
    }
}
