/*
 * Forces the stored images of the given links to be fetched again. Execute loads the image records
 * for the links, resets each one's status to None and saves it, then asks the document's
 * link-check manager to download it again. Icons are requested as 32-pixel PNG and images as
 * 128-pixel JPEG. The loaded records are returned as the result, which has no refresh elements or
 * message.
 */
using System.Collections.Generic;
using System.Linq;
using SkiaSharp;
using VelriTro.Engine.AsyncOperation.GUIOperation;
using WelmeLio.Core.Architecture.AsyncWorker;
using WelmeLio.Core.Architecture.Interface;
using VelriTro.Storage.Contract.Constant;
using VelriTro.Storage.Contract.Model.Storage;
using VelriTro.Storage.Contract.Structure;

namespace VelriTro.Engine.Actions.Update.LinksContent
{
    class RefreshLinkImageParams
    {
        public AsyncExchangeUpdate Exchange { get; set; }
        /// <summary>
        /// Links whose image records are looked up; a link can contribute more than one record, for
        /// example an icon and an image.
        /// </summary>
        public List<LinkURL> Links { get; set; }
    }

    public class RefreshLinkImageResult
    {
        /// <summary>
        /// The same record objects updated in the loop, each with its status set to None.
        /// </summary>
        public List<OnlineImage> ImageData { get; set; }
    }

    class RefreshLinkImageAction : IAsynAction<RefreshLinkImageParams, RefreshLinkImageResult>
    {
        public RefreshLinkImageAction()
        {
        }

        public void Initialise(Monitor<RefreshLinkImageParams, RefreshLinkImageResult> monitor)
        {
            monitor.SetMessageTemplate("Update Image: <%Status%>");
        }

        public void Execute(Monitor<RefreshLinkImageParams, RefreshLinkImageResult> monitor)
        {
            using var storage = monitor.Parameter.Exchange.LinkStorageOpen();
            using var bulk = storage.EnterLargeLinkUpdate();
            // ToList loads the records once, so the same list can be looped over here and then
            // handed back in the result.
            var imageData = storage.PageImageStorage.FetchImages(monitor.Parameter.Links).ToList();
            foreach (var imageD in imageData)
            {
                // The reset status is saved before the download is requested, so the stored record
                // reads None while the new download is pending.
                imageD.ImageStatus = ImageOnlineState.None;
                storage.OnlineImageStorage.UpdateImage(imageD);
                // These defaults (PNG, 32) apply to any image type the switch does not handle.
                var imageFormat = SKEncodedImageFormat.Png;
                int imageSize = 32;
                // The type picks the download settings: an Icon gets PNG at 32, an Image gets JPEG
                // at 128.
                switch (imageD.ImageType)
                {
                    case OnlineImageType.Icon:
                        imageFormat = SKEncodedImageFormat.Png;
                        imageSize = 32;
                        break;
                    case OnlineImageType.Image:
                        imageFormat = SKEncodedImageFormat.Jpeg;
                        imageSize = 128;
                        break;
                }

                // The full URL of the record's image is passed together with the chosen format and
                // size.
                monitor.Parameter.Exchange.Document.LinkCheckManager.DownloadImage(imageD.ImageURL.FullPath, imageFormat, imageSize, true);
            }

            monitor.Result = new RefreshLinkImageResult() {ImageData = imageData};
        }

        public void Abandon()
        {
        }
    }
}
