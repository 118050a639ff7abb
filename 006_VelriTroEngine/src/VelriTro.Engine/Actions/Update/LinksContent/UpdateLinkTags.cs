/*
 * Adds or removes a set of tags on a set of links, one tag at a time. For each tag, Execute makes
 * one storage call covering all the links and then writes one System log entry naming the tag. Set
 * chooses between adding and removing for every tag. All calls share one bulk-update scope, and
 * the result asks the tag list, the link list and the link tag view to refresh.
 */
using System.Collections.Generic;
using VelriTro.Engine.AsyncOperation.GUIOperation;
using WelmeLio.Core.Architecture.AsyncWorker;
using WelmeLio.Core.Architecture.Interface;
using VelriTro.Engine.Constant;
using VelriTro.Engine.Interfaces;
using VelriTro.Storage.Contract.Constant;
using VelriTro.Storage.Contract.Model.Storage;
using VelriTro.Storage.Contract.Structure;

namespace VelriTro.Engine.Actions.Update.LinksContent
{
    class UpdateLinkTagsParams
    {
        public AsyncExchangeUpdate Exchange { get; set; }
        public List<LinkURL> Links { get; set; }
        /// <summary>
        /// Each tag's ID drives the storage call, and its Name goes into the log text.
        /// </summary>
        public List<Storage.Contract.Model.Storage.Tag> Tags { get; set; }
        /// <summary>
        /// True adds every listed tag; false removes every listed tag. One run never mixes the two.
        /// </summary>
        public bool Set { get; set; }
    }

    public class UpdateLinkTagsResult : IRefreshResult, IMessageResult
    {
        public string Message { get; set; }

        public DisplayElements Elements => DisplayElements.Tags | DisplayElements.LinkList | DisplayElements.LinkTags;
    }

    class UpdateLinkTagsAction : IAsynAction<UpdateLinkTagsParams, UpdateLinkTagsResult>
    {
        public UpdateLinkTagsAction()
        {
        }

        public void Initialise(Monitor<UpdateLinkTagsParams, UpdateLinkTagsResult> monitor)
        {
            monitor.SetMessageTemplate("Link Tag Update: <%Status%>");
        }

        public void Execute(Monitor<UpdateLinkTagsParams, UpdateLinkTagsResult> monitor)
        {
            using var storage = monitor.Parameter.Exchange.LinkStorageOpen();
            using var bulk = storage.EnterLargeLinkUpdate();
            // Two tags with Set true give two SetTag calls and two log entries on each link. An
            // empty tag list changes nothing, yet the message below still reports the links as
            // tagged.
            foreach (var tagD in monitor.Parameter.Tags)
            {
                if(monitor.Parameter.Set)
                {
                    // The tag is applied to all the links in one call rather than link by link.
                    storage.LinkListTagStorage.SetTag(monitor.Parameter.Links, tagD.ID);
                    storage.LinkEditStorage.AddLog(monitor.Parameter.Links, LinkLogType.System, $"Tag set '{tagD.Name}'.");
                }
                else
                {
                    storage.LinkListTagStorage.ClearTag(monitor.Parameter.Links, tagD.ID);
                    storage.LinkEditStorage.AddLog(monitor.Parameter.Links, LinkLogType.System, $"Tag removed '{tagD.Name}'.");
                }
            }

            // The count is the number of links, not tags: four links with three tags give "4 links
            // tagged".
            monitor.Result = new UpdateLinkTagsResult() {Message = $"{monitor.Parameter.Links.Count} links {(monitor.Parameter.Set ? "tagged" : "un-tagged")}"};
        }

        public void Abandon()
        {
        }
    }
}
