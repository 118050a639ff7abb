/*
 * Adds a set of tags to link storage inside one large link update and reports how many were passed
 * in. It opens the exchange's link storage and sets the monitor total to the size of the set. Each
 * tag goes to the tag storage in turn and is counted. Last, it builds a message result that asks
 * the tag view to refresh.
 */
#define ENABLE_TRACE

using WelmeLio.Core.Architecture.AsyncWorker;
using WelmeLio.Core.Architecture.Interface;
using WelmeLio.Core.Collections;
using VelriTro.Engine.AsyncOperation.GUIOperation;
using VelriTro.Engine.Constant;
using VelriTro.Engine.Exchange.Import;
using VelriTro.Engine.Interfaces;
using VelriTro.Storage.Contract.Interface.Storage;
using VelriTro.Storage.Contract.Model.Storage;

namespace VelriTro.Engine.Actions.Exchange.Import.General
{
  internal class ImportTagsParams
  {
    public AsyncExchangeUpdate Exchange { get; set; }
    public ReadOnlySet<Tag> TagsImport { get; set; }
  }

  public class ImportTagsResult : IRefreshResult, IMessageResult, IRefreshResultCount
  {
    public string Message { get; set; }
    public DisplayElements Elements => DisplayElements.Tags;
  }

  internal class ImportTagsAction : IAsynAction<ImportTagsParams, ImportTagsResult>
  {
    public void Initialise(Monitor<ImportTagsParams, ImportTagsResult> monitor)
    { }

    public void Execute(Monitor<ImportTagsParams, ImportTagsResult> monitor)
    {
      using (IVelriTroStorage storage = monitor.Parameter.Exchange.LinkStorageOpen())
      {
        using (storage.EnterLargeLinkUpdate())
        {
          int iCount = 0;

          // An empty set gives a total of zero and the message "0 tags imported".
          monitor.Initialise("Importing", monitor.Parameter.TagsImport.Count);
          foreach (Tag tag in monitor.Parameter.TagsImport)
          {
            // The counter rises once for every tag handed over here, whatever AddItem does with
            // it. The message therefore counts the tags submitted, not a result from storage.
            storage.TagStorage.AddItem(tag);
            iCount++;
          }

          monitor.SetMessageTemplate("Processed");
          monitor.Result = new ImportTagsResult() { Message = $"{iCount} tags imported" };
        }
      }
    }

    public void Abandon()
    { }
  }
}
