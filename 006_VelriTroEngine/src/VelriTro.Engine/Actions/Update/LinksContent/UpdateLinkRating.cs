/*
 * Sets or removes either the page rating or the site rating on a set of links, then logs the
 * change on each of them. The Page flag picks which rating is written, and a null Rating means
 * removal. A label chosen from the flag feeds both the log text and the result message. Everything
 * runs inside one bulk-update scope, and the result asks the link list and the link view to
 * refresh.
 */
using System.Collections.Generic;
using VelriTro.Engine.AsyncOperation.GUIOperation;
using WelmeLio.Core.Architecture.AsyncWorker;
using WelmeLio.Core.Architecture.Interface;
using VelriTro.Engine.Constant;
using VelriTro.Engine.Interfaces;
using VelriTro.Storage.Contract.Constant;
using VelriTro.Storage.Contract.Structure;

namespace VelriTro.Engine.Actions.Update.LinksContent
{
    class UpdateLinkRatingParams
    {
        public AsyncExchangeUpdate Exchange { get; set; }
        public List<LinkURL> Links { get; set; }
        /// <summary>
        /// True writes the page rating; false writes the site rating.
        /// </summary>
        public bool Page { get; set; }
        /// <summary>
        /// Null clears the rating; a value sets it and is written into the log text.
        /// </summary>
        public int? Rating { get; set; }
    }

    public class UpdateLinkRatingResult : IRefreshResult, IMessageResult
    {
        public string Message { get; set; }
        public DisplayElements Elements => DisplayElements.LinkList | DisplayElements.LinkView;
    }

    class UpdateLinkRatingAction : IAsynAction<UpdateLinkRatingParams, UpdateLinkRatingResult>
    {
        public UpdateLinkRatingAction()
        {
        }

        public void Initialise(Monitor<UpdateLinkRatingParams, UpdateLinkRatingResult> monitor)
        {
            monitor.SetMessageTemplate("Link Rating Update: <%Status%>");
        }

        public void Execute(Monitor<UpdateLinkRatingParams, UpdateLinkRatingResult> monitor)
        {
            using var storage = monitor.Parameter.Exchange.LinkStorageOpen();
            using var bulk = storage.EnterLargeLinkUpdate();
            // The label is set in both branches below, so it is never still null by the time the
            // log text is built.
            string site = null;
            if (monitor.Parameter.Page)
            {
                // The same nullable rating is passed through to storage whether it sets or clears.
                storage.LinkEditStorage.UpdateLinkPageRating(monitor.Parameter.Links, monitor.Parameter.Rating);
                site = "Page";
            }
            else
            {
                storage.LinkEditStorage.UpdateLinkSiteRating(monitor.Parameter.Links, monitor.Parameter.Rating);
                site = "Site";
            }

            // The log text depends on whether a rating is present: Page with null gives "'Page'
            // rating removed.", and Site with 4 gives "'Site' rating updated to '4'.".
            if (!monitor.Parameter.Rating.HasValue)
            {
                storage.LinkEditStorage.AddLog(monitor.Parameter.Links, LinkLogType.System, $"'{site}' rating removed.");
            }
            else
            {
                storage.LinkEditStorage.AddLog(monitor.Parameter.Links, LinkLogType.System, $"'{site}' rating updated to '{monitor.Parameter.Rating}'.");
            }

            // For three links, Site and a rating of 4, the message is "3 links 'Site' rating set";
            // with a null rating it ends in "removed".
            monitor.Result = new UpdateLinkRatingResult() {Message = $"{monitor.Parameter.Links.Count} links '{site}' rating {(!monitor.Parameter.Rating.HasValue ? "removed" : "set")}"};
        }

        public void Abandon()
        {
        }
    }
}
