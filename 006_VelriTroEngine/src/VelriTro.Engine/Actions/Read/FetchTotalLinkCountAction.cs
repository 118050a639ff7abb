/*
 * Returns the number of links held in storage, as read by LinkEditStorage.FetchCount within one
 * open storage session.
 */
using WelmeLio.Core.Architecture.AsyncWorker;
using WelmeLio.Core.Architecture.Interface;
using VelriTro.Engine.AsyncOperation.GUIOperation;

namespace VelriTro.Engine.Actions.Read
{
    internal class FetchTotalLinkCountParams
    {
        public AsyncExchangeRead Exchange { get; set; }
    }

    public class FetchTotalLinkCountResult
    {
        /// <summary>
        /// Nullable. Whatever FetchCount returns is passed through unchanged.
        /// </summary>
        public int? LinkCount { get; set; }
    }

    internal class FetchTotalLinkCountAction : IAsynAction<FetchTotalLinkCountParams, FetchTotalLinkCountResult>
    {
        public void Initialise(Monitor<FetchTotalLinkCountParams, FetchTotalLinkCountResult> monitor)
        {
            monitor.SetMessageTemplate("Fetch Link Construct Count: <%Status%>");
        }

        public void Execute(Monitor<FetchTotalLinkCountParams, FetchTotalLinkCountResult> monitor)
        {
            using (var linkerStorage = monitor.Parameter.Exchange.LinkStorageOpen())
            {
                int? iLinkCount = 0;

                // The initial 0 is replaced here, so the result carries the value read from
                // storage.
                iLinkCount = linkerStorage.LinkEditStorage.FetchCount();

                monitor.Result = new FetchTotalLinkCountResult()
                {
                    LinkCount = iLinkCount,
                };
            }
        }

        public void Abandon()
        {

        }
    }
}
