/*
 * Rewrites each given link to its site-level location and returns the rewritten links. Execute
 * hands MoveLinkHelper.MoveLinks a selector that maps each edit record to its site path. It passes
 * the Move flag and the edit, folder and tag storages, so the helper can carry assignments across.
 * One update log covers the batch, and only the link list refreshes.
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
    class LinksMakeDomainParams
    {
        public AsyncExchangeUpdate Exchange { get; set; }

        public List<LinkURL> Links { get; set; }

        /// <summary>
        /// Passed straight to MoveLinkHelper.MoveLinks; this action does not read it itself.
        /// </summary>
        public bool Move { get; set; }
    }

    // ###############################################################################################################
    public class LinksMakeDomainResult : IRefreshResult, IMessageResult
    {
        public List<LinkURL> Links { get; set; }

        /// <summary>
        /// Only the link list refreshes; folders and tags are not redrawn after this change.
        /// </summary>
        public DisplayElements Elements { get { return DisplayElements.LinkList; } }

        public string Message { get; set; }
    }

    // ###############################################################################################################
    class LinksMakeDomainAction : IAsynAction<LinksMakeDomainParams, LinksMakeDomainResult>
    {
        public void Initialise(Monitor<LinksMakeDomainParams, LinksMakeDomainResult> monitor)
        {
            monitor.SetMessageTemplate("Links Move: <%Status%>");
        }

        // ##############
        public void Execute(Monitor<LinksMakeDomainParams, LinksMakeDomainResult> monitor)
        {
            using (var storage = monitor.Parameter.Exchange.LinkStorageOpen())
            {
                using (storage.EnterLargeLinkUpdate())
                {
                    // ToList runs the helper's sequence here, inside the storage and update
                    // scopes, and gives the count for the message. The selector returns
                    // edit.Site.Path as the new location.
                    var output = MoveLinkHelper.MoveLinks(monitor.Parameter.Links, (edit) => edit.Site.Path, monitor.Parameter.Move, storage.LinkEditStorage
                                                                                                                                                , storage.LinkFolderStorage, storage.LinkTagStorage).ToList();
                    // The log is keyed by the input links, not by the links MoveLinks returned.
                    storage.LinkEditStorage.AddLog(monitor.Parameter.Links, LinkLogType.IsUpdated, "Changed to site location.");
                    monitor.Result = new LinksMakeDomainResult()
                    {
                        Links = output,
                        Message = $"{output.Count} links changed to their site location"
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
