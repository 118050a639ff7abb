/*
 * Two fixed folder Guids, Home and FeedHome, that folder IDs can be compared against.
 */
namespace VelriTro.Storage.Contract.Constant
{
    public class KnownFolder
    {
        public KnownFolder() { }

        public static readonly System.Guid Home = System.Guid.Empty;

        public static readonly System.Guid FeedHome = new("00000000-0000-0000-0000-000000000001");
    }
}
