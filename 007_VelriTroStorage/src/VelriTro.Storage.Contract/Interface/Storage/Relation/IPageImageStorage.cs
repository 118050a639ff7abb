/*
 * Declares the relation between links and their OnlineImage records, queried from either side and
 * rewritten one link at a time.
 */
using System.Collections.Generic;
using VelriTro.Storage.Contract.Interface.Common;
using VelriTro.Storage.Contract.Model.Storage;
using VelriTro.Storage.Contract.Structure;

namespace VelriTro.Storage.Contract.Interface.Storage.Relation
{
    public interface IPageImageStorage
    {
        IEnumerable<LinkURL> FetchImageLinks(ILinkID imageUrl);
        IEnumerable<OnlineImage> FetchImages(ILinkID linkUrl);
        IEnumerable<OnlineImage> FetchImages(IEnumerable<ILinkID> linkUrls);
        IEnumerable<OnlineImage> FetchPendingImages(ILinkID linkUrl);
        OnlineImage FetchDisplayImage(ILinkID linkUrl);
        /// <summary>
        /// Both overloads take bReset and return an int; one passes OnlineImage objects, the other
        /// plain long values.
        /// </summary>
        int UpdateImages(ILinkID linkUrl, IEnumerable<OnlineImage> enumOnlineImages, bool bReset);
        int UpdateImages(ILinkID linkUrl, IEnumerable<long> enumOnlineImages, bool bReset);
    }
}
