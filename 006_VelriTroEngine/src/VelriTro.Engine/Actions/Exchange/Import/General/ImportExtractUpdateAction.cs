/*
 * Writes a selected set of already extracted links into link storage. Inside a large link update
 * on the exchange's link storage, it sets the monitor total to the selection size. It then passes
 * the links, the secret manager, the destination folder and the destination tags to
 * ImportProcessor.UpdateDataStore. The count returned becomes the result message, and the result
 * asks the folder, tag and link list views to refresh.
 */
#define ENABLE_TRACE

using WelmeLio.Core.Architecture.AsyncWorker;
using WelmeLio.Core.Architecture.Interface;
using VelriTro.Engine.AsyncOperation.GUIOperation;
using VelriTro.Engine.Constant;
using VelriTro.Engine.Document;
using VelriTro.Engine.Exchange.Import;
using VelriTro.Engine.Interfaces;
using VelriTro.Storage.Contract.Interface.Storage;

namespace VelriTro.Engine.Actions.Exchange.Import.General
{
  internal class ImportUpdateParams
  {
    public AsyncExchangeUpdate Exchange { get; set; }
    public SecretManager SecretManager { get; set; }
    public WelmeLio.Core.Collections.ReadOnlySet<Engine.Exchange.Model.LinkEx> LinksSelected { get; set; }
    public string DestFolder { get; set; }
    public string DestTags { get; set; }
  }

  public class ImportUpdateResult : IRefreshResult, IMessageResult, IRefreshResultCount
  {
    public string Message { get; set; }
    public DisplayElements Elements => DisplayElements.Display;
  }

  internal class ImportUpdateAction : IAsynAction<ImportUpdateParams, ImportUpdateResult>
  {
    public void Initialise(Monitor<ImportUpdateParams, ImportUpdateResult> monitor)
    { }

    public void Execute(Monitor<ImportUpdateParams, ImportUpdateResult> monitor)
    {
      using (IVelriTroStorage storage = monitor.Parameter.Exchange.LinkStorageOpen())
      {
        using (storage.EnterLargeLinkUpdate())
        {
          int iCount = 0;

          // The total is the number of selected links, which is set before UpdateDataStore returns
          // its own count.
          monitor.Initialise("Importing", monitor.Parameter.LinksSelected.Count);
          // Unlike the direct extract, this call passes a secret manager and destination tags, and
          // its last argument is always true.
          iCount = ImportProcessor.UpdateDataStore(monitor,
            storage, monitor.Parameter.SecretManager,
            monitor.Parameter.LinksSelected, monitor.Parameter.DestFolder, monitor.Parameter.DestTags, true);
          monitor.SetMessageTemplate("Processed");
          monitor.Result = new ImportUpdateResult() { Message = $"{iCount} links imported" };
        }
      }
    }

    public void Abandon()
    { }
  }
}
