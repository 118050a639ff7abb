/*
 * Rewrites each given link to its online location and returns the rewritten links. The flow
 * matches the site-location action: MoveLinkHelper.MoveLinks gets a selector and the Move flag,
 * all within one large-update scope. The selector builds the new address from the link's online
 * site URL and online page path. One update log covers the batch, and only the link list
 * refreshes.
 */
using WelmeLio.Core.Architecture.AsyncWorker;
using WelmeLio.Core.Architecture.Interface;
using System.Collections.Generic;
using System.Linq;
using VelriTro.Engine.Constant;
using VelriTro.Engine.Interfaces;
using VelriTro.Storage.Contract.Constant;
using VelriTro.Storage.Contract.Interface.Common;
using VelriTro.Storage.Contract.Structure;
using VelriTro.Engine.Actions.Shared;
using VelriTro.Storage.Contract.Model.Storage;
using VelriTro.Engine.AsyncOperation.GUIOperation;

namespace VelriTro.Engine.Actions.Update.Links
{
    class LinksMakeOnlineParams
    {
        public AsyncExchangeUpdate Exchange { get; set; }

        public List<LinkURL> Links { get; set; }

        /// <summary>
        /// Passed straight to MoveLinkHelper.MoveLinks to choose how the rewrite is applied.
        /// </summary>
        public bool Move { get; set; }
    }

    // ###############################################################################################################
    public class LinksMakeOnlineResult : IRefreshResult, IMessageResult
    {
        public List<LinkURL> Links { get; set; }

        public DisplayElements Elements { get { return DisplayElements.LinkList; } }

        public string Message { get; set; }
    }

    // ###############################################################################################################
    class LinksMakeOnlineAction : IAsynAction<LinksMakeOnlineParams, LinksMakeOnlineResult>
    {
        public void Initialise(Monitor<LinksMakeOnlineParams, LinksMakeOnlineResult> monitor)
        {
            monitor.SetMessageTemplate("Links Move: <%Status%>");
        }

        // ##############
        public void Execute(Monitor<LinksMakeOnlineParams, LinksMakeOnlineResult> monitor)
        {
            using (var storage = monitor.Parameter.Exchange.LinkStorageOpen())
            {
                using (storage.EnterLargeLinkUpdate())
                {
                    var output = MoveLinkHelper.MoveLinks(monitor.Parameter.Links, (edit) => string.IsNullOrEmpty(edit.SiteOnline?.URL) ? edit.FullPath : edit.SiteOnline.URL + edit.PageOnline.Path, monitor.Parameter.Move, storage.LinkEditStorage
                                                                                                                                                                , storage.LinkFolderStorage, storage.LinkTagStorage).ToList();
                    // Logged against the input list, whether or not a link's location actually
                    // changed.
                    storage.LinkEditStorage.AddLog(monitor.Parameter.Links, LinkLogType.IsUpdated, "Changed to online location.");
                    monitor.Result = new LinksMakeOnlineResult()
                    {
                        Links = output,
                        Message = $"{output.Count} links changed to their online location"
                    };
                }
            }
        }

        // ##############
        public void Abandon()
        {
        }
    }
}
