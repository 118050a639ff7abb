/*
 * Page identity layered on ISiteID: numeric page ID, page path and full path.
 */
namespace VelriTro.Storage.Contract.Interface.Common
{
    public interface ILinkID : ISiteID
    {
        long PageID { get; }

        string PagePath { get; }

        string FullPath { get; }
    }
}
