/*
 * Picks the preferred image from a list. Entries with no image data are skipped, the lowest
 * ImageType wins with ties kept in list order, and an empty result gives null.
 */
using System.Collections.Generic;
using System.Linq;

using VelriTro.Storage.Contract.Constant;
using VelriTro.Storage.Contract.Model.Storage;

namespace VelriTro.Engine.Helper
{
    public static class OnlineImageHelper
    {
        public static OnlineImage GetBestImage(this IList<OnlineImage> imageList)
        {
            return imageList.Where(img => img.Image != null).OrderBy(img => img.ImageType).FirstOrDefault();
        }
    }
}
