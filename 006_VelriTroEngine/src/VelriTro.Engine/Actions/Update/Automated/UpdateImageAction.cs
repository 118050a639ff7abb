/*
 * Stores or removes one fetched online image and reports the links whose pages use it, so the
 * display can redraw them. When image data is present, the stored record is updated or created,
 * marked live and saved with retry. When the data is absent, the stored image is deleted. Either
 * way, the pages referencing the image URL are looked up afterwards and returned.
 */
using WelmeLio.Core.Architecture.AsyncWorker;
using WelmeLio.Core.Architecture.Interface;
using System.Linq;
using VelriTro.Engine.AsyncOperation.GUIOperation;
using VelriTro.Engine.AsyncOperation.OnlineCheck.Extras;
using VelriTro.Engine.Constant;
using VelriTro.Engine.Interfaces;
using VelriTro.Storage.Contract.Interface.Common;
using VelriTro.Storage.Contract.Model.Storage;
using VelriTro.Storage.Contract.Structure;
using VelriTro.Storage.Persistence.Helper;

namespace VelriTro.Engine.Actions.Update.Automated
{
    internal class UpdateImageParams
    {
        public AsyncExchangeUpdate Exchange { get; set; }
        public ImageInfo ImageInfo { get; set; }
    }

    public class UpdateImageResult : IRefreshResultLink
    {
        public DisplayElements Elements
        {
            get
            {
                return DisplayElements.LinkList | DisplayElements.LinkView;
            }
        }

        public ILinkID[] LinkUrls { get; set; }
    }

    /// <summary>
    /// Parameters carry the storage exchange and the fetched image with its URL. The result uses
    /// fixed link list and link view flags.
    /// </summary>
    internal class UpdateImageAction : IAsynAction<UpdateImageParams, UpdateImageResult>
    {
        #region Action Members

        public void Initialise(Monitor<UpdateImageParams, UpdateImageResult> monitor)
        {
            monitor.SetMessageTemplate("Image Update: <%Status%>");
        }

        /// <summary>
        /// Result stays unset when storage can't be opened. Otherwise it is always set, possibly
        /// with an empty array.
        /// </summary>
        public void Execute(Monitor<UpdateImageParams, UpdateImageResult> monitor)
        {
            using (var linkerStorage = monitor.Parameter.Exchange.LinkStorageOpen())
            {
                if (linkerStorage == null)
                {
                    return;
                }

                using (linkerStorage.EnterLargeLinkUpdate())
                {
                    // The image URL is wrapped as a LinkURL so it can key the online image and
                    // page image stores.
                    var imageLink = new LinkURL(monitor.Parameter.ImageInfo.ImageUrl);

                    if (monitor.Parameter.ImageInfo.Image != null)
                    {
                        // An existing stored image is reused when found, and a new record is
                        // created for a URL not seen before.
                        var onlineImage = linkerStorage.OnlineImageStorage.FetchImage(imageLink) ?? new OnlineImage(imageLink);
                        onlineImage.ImageStatus = Storage.Contract.Constant.ImageOnlineState.Live;
                        onlineImage.Image = monitor.Parameter.ImageInfo.Image;

                        RetryHelper.Execute(() => linkerStorage.OnlineImageStorage.UpdateImage(onlineImage));
                    }
                    else
                    {
                        // Null image data is taken as a failed fetch, and the stored copy is
                        // deleted with retry.
                        RetryHelper.Execute(() => linkerStorage.OnlineImageStorage.DeleteImage(imageLink));
                    }
                    // Links are fetched after the write or delete, so the returned pages are the
                    // ones that must redraw this image.
                    var useLinks = linkerStorage.PageImageStorage.FetchImageLinks(imageLink).ToList();
                    monitor.Result = new UpdateImageResult()
                    {
                        LinkUrls = useLinks.ToArray()
                    };
                }
            }
        }

        public void Abandon()
        {

        }
        #endregion Action Members
    }
}
