/*
 * Reports how much stored data each part of link storage holds: offline page content, page
 * metadata, icons, images and page history. Execute opens storage and reads all five sizes inside
 * one EnterLargeLinkUpdate scope, then returns them together in a single result.
 */
using WelmeLio.Core.Architecture.AsyncWorker;
using WelmeLio.Core.Architecture.Interface;
using VelriTro.Engine.AsyncOperation.GUIOperation;
using VelriTro.Storage.Persistence.Model.Table;

namespace VelriTro.Engine.Actions.Read
{
    internal class FetchDataSizesParams
    {
        public AsyncExchangeRead Exchange { get; set; }
    }

    /// <summary>
    /// The sizes are long values as returned by storage. The three table sizes come from
    /// GetTableDataSize for the named entity type, while icons and images use their own queries.
    /// </summary>
    public class FetchDataSizesResult
    {
        public long PageOfflineSize { get; set; }
        public long PageMetaSize { get; set; }
        public long PageIconsSize { get; set; }
        public long PageImagesSize { get; set; }
        public long HistorySize { get; set; }
    }

    internal class FetchDataSizesAction : IAsynAction<FetchDataSizesParams, FetchDataSizesResult>
    {
        public void Initialise(Monitor<FetchDataSizesParams, FetchDataSizesResult> monitor)
        {
            monitor.SetMessageTemplate("Fetch Link Notes: <%Status%>");
        }

        public void Execute(Monitor<FetchDataSizesParams, FetchDataSizesResult> monitor)
        {
            using (var linkerStorage = monitor.Parameter.Exchange.LinkStorageOpen())
            {
                // Both scopes stay open until all five values have been read, so every value is
                // taken within the same storage session.
                using (linkerStorage.EnterLargeLinkUpdate())
                {
                    monitor.Result = new FetchDataSizesResult() {
                        PageOfflineSize = linkerStorage.GetTableDataSize<OnlineContentEntity>(),
                        PageMetaSize = linkerStorage.GetTableDataSize<OnlineMetaEntity>(),
                        PageIconsSize = linkerStorage.GetIconsDataSize(),
                        PageImagesSize = linkerStorage.GetImagesDataSize(),
                        HistorySize = linkerStorage.GetTableDataSize<PageLogEntity>()
                    };
                }
            }
        }

        public void Abandon()
        {

        }
    }
}
