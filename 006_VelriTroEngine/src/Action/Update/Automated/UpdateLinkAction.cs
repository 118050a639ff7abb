/*
 * Refreshes one stored link from a fetched page result and reports which link changed so the
 * display can redraw its list, view and content. Execute opens link storage and, inside a
 * large-update scope, opens or creates the link for the page URL. Page details are copied only for
 * a new link or when overwrite is requested, and redirects may move the link to another folder.
 * The link's health and expiry are then updated and saved. After that, meta, favicon and content
 * are persisted and a log entry is added. The parameter object and result type carry the data in
 * and out of the monitor.
 */
using WelmeLio.Core.Architecture.AsyncWorker;
using WelmeLio.Core.Architecture.Interface;
using WelmeLio.Core.Data.Model.Interfaces;
using WelmeLio.Core.Text.Extensions;
using WelmeLio.Core.WEB;
using WelmeLio.Core.WEB.Markup.HTML.Interface;
using WelmeLio.Core.WEB.Markup.HTML.Packager;
using WelmeLio.Core.WEB.Markup.HTML.Packager.Package.Page;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using VelriTro.Engine.AsyncOperation.GUIOperation;
using VelriTro.Engine.AsyncOperation.OnlineCheck.Extras;
using VelriTro.Engine.Function.AutoDetection;
using VelriTro.Engine.Function.LocationActiveStore;
using VelriTro.Engine.Interfaces;
using VelriTro.Engine.Mapper;
using VelriTro.Storage.Contract.Common;
using VelriTro.Storage.Contract.Constant;
using VelriTro.Storage.Contract.Interface.Common;
using VelriTro.Storage.Contract.Interface.Storage;
using VelriTro.Storage.Contract.Model.Storage;
using VelriTro.Storage.Persistence.Helper;

namespace VelriTro.Engine.Actions.Update.Automated
{
    /// <summary>
    /// Input for one update: the exchange that opens storage, the fetched page, and whether
    /// existing page details may be replaced.
    /// </summary>
    internal class UpdateLinkParams
    {
        public AsyncExchangeUpdate Exchange { get; set; }
        public PageInfo PageInfo { get; set; }
        public bool Overwrite { get; set; }
    }

    public class UpdateLinkResult : IRefreshResultLink
    {
        /// <summary>
        /// Fixed flags: a link update always asks for the link list, link view and link content to
        /// redraw, whatever changed.
        /// </summary>
        public Constant.DisplayElements Elements
        {
            get
            {
                return Constant.DisplayElements.LinkList | Constant.DisplayElements.LinkView | Constant.DisplayElements.LinkContent;
            }
        }

        public ILinkID[] LinkUrls { get; set; }
    }

    internal class UpdateLinkAction : IAsynAction<UpdateLinkParams, UpdateLinkResult>
    {
        #region Action Members

        public void Initialise(Monitor<UpdateLinkParams, UpdateLinkResult> monitor)
        {
            monitor.SetMessageTemplate("Link Update: <%Status%>");
        }

        /// <summary>
        /// Result stays unset when storage can't be opened. Otherwise it is always set, holding one
        /// entry when the link was found or created and an empty array when OpenCreateLink returned
        /// null.
        /// </summary>
        public void Execute(Monitor<UpdateLinkParams, UpdateLinkResult> monitor)
        {
            var updatedLinks = new List<ILinkID>();
            using (var linkerStorage = monitor.Parameter.Exchange.LinkStorageOpen())
            {
                if (linkerStorage == null)
                {
                    return;
                }

                using (linkerStorage.EnterLargeLinkUpdate())
                {
                    var pageInfo = monitor.Parameter.PageInfo;
                    var overwrite = monitor.Parameter.Overwrite;

                    // Find Link
                    var linkEdit = linkerStorage.LinkEditStorage.OpenCreateLink(pageInfo.Url, out var created);
                    if (linkEdit != null)
                    {
                        // A new link always takes the fetched page details. An existing one keeps
                        // its stored title and meta unless Overwrite is set. Example: created
                        // false and overwrite false skips the mapper and the redirect shift, but
                        // the health check below still runs.
                        if (created || overwrite)
                        {
                            linkEdit.Page.DateExpires = null;
                            LinkEditMapper.UpdateOnlinePageInformation(linkEdit, pageInfo.Url, pageInfo.LinkStatus, pageInfo.PageMeta);
                            ShiftRedirect(linkEdit);
                        }
                        // This runs for every link, so expiry is cleared and health is updated
                        // even when the page details above were skipped.
                        linkEdit.Page.DateExpires = null;
                        linkEdit.Health.Status.CheckOnlineLink(pageInfo.Url, pageInfo.LinkStatus);

                        // The save is retried through RetryHelper, and it happens before meta and
                        // content are written against the same link.
                        RetryHelper.Execute(() => linkerStorage.LinkEditStorage.SaveLink(linkEdit));

                        // Persists meta data;
                        if (pageInfo.PageMeta != null)
                        {
                            // Meta and favicon are touched only when the page returned meta. With
                            // no meta, an existing favicon is neither updated nor deleted.
                            linkerStorage.LinkEditStorage.AddMeta(linkEdit, LinkEditMapper.ToLinkMeta(linkEdit, pageInfo));

                            // Update favicon
                            if (monitor.Parameter.PageInfo.FavIcon != null)
                            {
                                // The favicon is stored as a live online image with retry, then
                                // attached to the link as its page favicon.
                                var onlineImage = new OnlineImage(monitor.Parameter.PageInfo.FavIcon);
                                onlineImage.ImageStatus = VelriTro.Storage.Contract.Constant.ImageOnlineState.Live;
                                onlineImage.Image = monitor.Parameter.PageInfo.FavIcon;
                                RetryHelper.Execute(() => linkerStorage.OnlineImageStorage.UpdateImage(onlineImage));
                                linkerStorage.PageImageStorage.AddUpdateFavIcon(linkEdit, onlineImage);
                            }
                            else
                            {
                                // The page had meta but no favicon, so any favicon stored for this
                                // link is removed.
                                linkerStorage.PageImageStorage.DeleteFavIcon(linkEdit);
                            }
                        }

                        // Update content
                        pageInfo.UpdateContent(linkEdit, linkerStorage.PageContentStorage, linkerStorage.ImageRefStorage, linkerStorage.OnlineImageStorage);

                        // The link's URL identity is returned so callers can refresh just this
                        // entry.
                        updatedLinks.Add(new VelriTro.Storage.Contract.Structure.LinkURL(linkEdit));
                        linkerStorage.LinkEditStorage.AddLog(linkEdit, LinkLogType.Update, $"Online checked.");
                    }

                    monitor.Result = new UpdateLinkResult()
                    {
                        LinkUrls = updatedLinks.ToArray()
                    };
                }
            }
        }

        public void Abandon()
        {

        }
        #endregion Action Members
        #region Implementation
        /// <summary>
        /// A redirected link is moved to the folder that SiteScanHelper resolves from its current
        /// folder and context. Links that are not redirects keep their folder.
        /// </summary>
        private void ShiftRedirect(LinkEdit linkEdit)
        {
            if (linkEdit.Health.Source.IsRedirect)
            {
                var sourceFolder = linkEdit.Navigation.FolderID;
                linkEdit.Navigation.FolderID = SiteScanHelper.ResolveSourceLocation(linkEdit.Context, sourceFolder);
            }
        }
        #endregion Implementation
    }
}
