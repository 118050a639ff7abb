/*
 * Stores the outcome of an online check for one page. It opens or creates the link for the page
 * URL and refreshes its online and offline details, location, images, metadata and content. It
 * then writes a log entry and resets the link's loading status. All of this happens inside one
 * EnterLargeLinkUpdate scope. The result lists the link's URL, or null when no link could be
 * opened or created.
 */
using WelmeLio.Core.Architecture.AsyncWorker;
using WelmeLio.Core.Architecture.Interface;
using System.Linq;
using VelriTro.Engine.Mapper;
using VelriTro.Storage.Contract.Interface.Common;
using VelriTro.Storage.Contract.Constant;
using VelriTro.Storage.Contract.Structure;
using VelriTro.Storage.Persistence.Helper;

namespace VelriTro.Engine.Actions.Update.Automated
{
    internal class UpdateLinkAction : IAsynAction<UpdateLinkParams, UpdateLinkResult>
    {
        public void Initialise(Monitor<UpdateLinkParams, UpdateLinkResult> monitor)
        {
            monitor.SetMessageTemplate("Link Update: <%Status%>");
        }

        public void Execute(Monitor<UpdateLinkParams, UpdateLinkResult> monitor)
        {
            using (var linkerStorage = monitor.Parameter.Exchange.LinkStorageOpen())
            {
                if (linkerStorage == null) return;

                using (linkerStorage.EnterLargeLinkUpdate())
                {
                    // isNew tells whether this call created the link. Below, it only chooses the
                    // log entry type and wording.
                    var linkEdit = linkerStorage.LinkEditStorage.OpenCreateLink(monitor.Parameter.PageInfo.PageUrl, out var isNew);
                    if (linkEdit != null)
                    {
                        linkEdit.UpdateOnlineInformation(monitor.Parameter.PageInfo);
                        linkEdit.SyncOfflineInformation(monitor.Parameter.Overwrite);
                        linkEdit.UpdateOnlineLocation(monitor.Parameter.PageInfo.ResponseUrl);
                        // The link is saved, retrying through RetryHelper, before images, metadata
                        // and content are attached to it.
                        RetryHelper.Execute(() => linkerStorage.LinkEditStorage.SaveLink(linkEdit));

                        var listImages = linkerStorage.OnlineImageStorage.UpdateImages(OnlineMetaMapper.FetchImageInfo(linkEdit, monitor.Parameter.PageInfo)).ToList();
                        linkerStorage.PageImageStorage.UpdateImages(linkEdit, listImages, true);

                        // Clearing before adding replaces the metadata from earlier checks instead
                        // of adding to it.
                        linkerStorage.LinkEditStorage.ClearMeta(linkEdit);
                        linkerStorage.LinkEditStorage.AddMeta(linkEdit, OnlineMetaMapper.ToOnlineMeta(linkEdit, monitor.Parameter.PageInfo));

                        // A null ContentHTML leaves any stored content in place.
                        if (monitor.Parameter.PageInfo.ContentHTML != null)
                        {
                            linkerStorage.LinkEditStorage.UpdateContent(linkEdit, monitor.Parameter.PageInfo.ContentHTML, LinkContentType.PreferRender);
                        }

                        if (isNew)
                        {
                            // The message carries the HTTP response code; for example, code 404
                            // gives "Created from Online check - 404."
                            linkerStorage.LinkEditStorage.AddLog(linkEdit, LinkLogType.Processing, $"Created from Online check - {monitor.Parameter.PageInfo.HTTPResponseCode}.");
                        }
                        else
                        {
                            linkerStorage.LinkEditStorage.AddLog(linkEdit, LinkLogType.ProcessDetails, $"Updated from Online check - {monitor.Parameter.PageInfo.HTTPResponseCode}.");
                        }
                        linkerStorage.ResetLoadingStatus(linkEdit);
                    }
                    monitor.Result = new UpdateLinkResult() { LinkUrls = linkEdit == null ? null : new ILinkID[] { new LinkURL(linkEdit) } };
                }
            }
        }

        public void Abandon()
        {

        }
    }
}
