/*
 * Loads the pending images of one link and, when asked, starts downloads for those that have no
 * image yet. Each such image is first marked InProgress and saved. It is then handed to the
 * document's link check manager with a format and size chosen from its type. The same list of
 * image records, including any status changes, is returned with the link ID.
 */
using WelmeLio.Core.Architecture.AsyncWorker;
using WelmeLio.Core.Architecture.Interface;
using System.Collections.Generic;
using System.Linq;
using SkiaSharp;
using VelriTro.Engine.AsyncOperation.GUIOperation;
using VelriTro.Storage.Contract.Constant;
using VelriTro.Storage.Contract.Interface.Common;
using VelriTro.Storage.Contract.Model.Storage;
using VelriTro.Storage.Contract.Structure;

namespace VelriTro.Engine.Actions.Read
{
    internal class FetchImageParams
    {
        public AsyncExchangeRead Exchange { get; set; }
        public ILinkID LinkID { get; set; }
        /// <summary>
        /// When false, Execute only reads the pending images and changes nothing.
        /// </summary>
        public bool Download { get; set; }
    }

    public class FetchImageResult
    {
        public ILinkID LinkID { get; set; }
        public List<OnlineImage> ImageData { get; set; }
    }

    internal class FetchImageAction : IAsynAction<FetchImageParams, FetchImageResult>
    {
        public void Initialise(Monitor<FetchImageParams, FetchImageResult> monitor)
        {
            monitor.SetMessageTemplate("Fetch Image: <%Status%>");
        }

        public void Execute(Monitor<FetchImageParams, FetchImageResult> monitor)
        {
            using (var linkerStorage = monitor.Parameter.Exchange.LinkStorageOpen())
            {
                using (linkerStorage.EnterLargeLinkUpdate())
                {
                    var listImages = linkerStorage.PageImageStorage.FetchPendingImages(monitor.Parameter.LinkID).ToList();
                    if (monitor.Parameter.Download && listImages != null)
                    {
                        if (listImages.Where(img => !img.HaveImage).Count() > 0)
                        {
                            foreach (var image in listImages.Where(img => !img.HaveImage))
                            {
                                // The status is saved before the download request is issued, so
                                // the stored record already shows the image as in progress while
                                // it is fetched.
                                image.ImageStatus = ImageOnlineState.InProgress;
                                linkerStorage.OnlineImageStorage.UpdateImage(image);

                                SKEncodedImageFormat drawFormat;
                                int iSize;
                                // Content images are requested as JPEG at size 128. Icons and any
                                // other type fall to the default arm, which gives PNG at size 32.
                                switch (image.ImageType)
                                {
                                    case OnlineImageType.Content:
                                        {
                                            drawFormat = SKEncodedImageFormat.Jpeg;
                                            iSize = 128;
                                        }
                                        break;
                                    case OnlineImageType.Icon:
                                    default:
                                        {
                                            drawFormat = SKEncodedImageFormat.Png;
                                            iSize = 32;
                                        }
                                        break;
                                }

                                monitor.Parameter.Exchange.Document.LinkCheckManager.DownloadImage(image.ImageURL.FullPath, drawFormat, iSize, false);
                            }
                        }
                    }

                    // ImageData holds the records read at the start, not downloaded bytes. For
                    // images sent for download, only the status set above differs.
                    monitor.Result = new FetchImageResult() { LinkID = monitor.Parameter.LinkID, ImageData = listImages };
                }
            }
        }

        public void Abandon()
        {

        }
    }
}
