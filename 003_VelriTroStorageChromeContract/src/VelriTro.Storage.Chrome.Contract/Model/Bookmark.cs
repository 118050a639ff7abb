/*
 * A bookmark entry: the shared holder fields plus a url string.
 */
namespace VelriTro.Storage.Chrome.Contract.Model
{
    using VelriTro.Storage.Chrome.Contract.Model.Common;

    public class Bookmark : BookmarkHolder
    {
        public string url { get; set; }
    }
}
