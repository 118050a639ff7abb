/*
 * A top-level bookmark folder that adds nothing to the shared holder fields.
 */
namespace VelriTro.Storage.Chrome.Contract.Model
{
    using VelriTro.Storage.Chrome.Contract.Model.Common;

    public class BookmarkRoot : BookmarkHolder
    {
    }
}
