/*
 * Declares storage of OnlineImage records that can be found by image path or by ILinkID, with bulk
 * clearing per OnlineImageType.
 */
using System.Collections.Generic;
using VelriTro.Storage.Contract.Constant;
using VelriTro.Storage.Contract.Interface.Common;
using VelriTro.Storage.Contract.Model.Storage;

namespace VelriTro.Storage.Contract.Interface.Storage.Relation
{
    public interface IOnlineImageStorage
    {
        OnlineImage FetchImage(string imagePath);
        OnlineImage FetchImage(ILinkID linkID);
        void UpdateImage(OnlineImage pageImage);
        void DeleteImage(ILinkID linkID);
        void ClearAllImages(OnlineImageType imageType);
        /// <summary>
        /// Unlike the single UpdateImage, this overload returns an OnlineImage sequence.
        /// </summary>
        IEnumerable<OnlineImage> UpdateImages(IEnumerable<OnlineImage> onlineImages);
        void ClearLoadLocks();
    }
}
