/*
 * Reads the tags attached to a given set of pages and returns them keyed by tag ID. A tag that
 * comes back more than once is folded into a single entry.
 */
using WelmeLio.Core.Architecture.AsyncWorker;
using WelmeLio.Core.Architecture.Interface;
using WelmeLio.Core.Extensions;
using VelriTro.Engine.AsyncOperation.GUIOperation;
using VelriTro.Storage.Contract.Model.Composite;

namespace VelriTro.Engine.Actions.Read
{
    internal class FetchTagsAction : IAsynAction<FetchTagsParams, FetchTagsResult>
    {
        public void Initialise(Monitor<FetchTagsParams, FetchTagsResult> monitor)
        {
            monitor.SetMessageTemplate("Fetch Link Tags: <%Status%>");
        }

        public void Execute(Monitor<FetchTagsParams, FetchTagsResult> monitor)
        {
            // The storage is opened for this call only and disposed at the end of the using block,
            // after the dictionary has been built.
            using (var linkerStorage = monitor.Parameter.Exchange.LinkStorageOpen())
            {
                // Duplicate tag IDs are merged by adding page counts: if one tag comes back twice,
                // with PageCount 2 and 3, the entry that is kept ends with PageCount 5.
                var tags = linkerStorage.LinkListTagStorage.FetchTags(monitor.Parameter.PageIDs).ToDictionaryMerge(linkTag => linkTag.TagID, (from, to) =>
                {
                    to.PageCount += from.PageCount;
                });

                monitor.Result = new FetchTagsResult { Tags = tags };
            }
        }

        public void Abandon()
        {
        }
    }
}
