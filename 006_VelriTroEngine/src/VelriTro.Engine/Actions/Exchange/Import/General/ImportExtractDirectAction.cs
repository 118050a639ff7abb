/*
 * Extracts links as the plain extract action does, then writes them to link storage in the same
 * run. The extraction phase fills a shared LinkExCollection from each source path and reports its
 * growing count as progress. The storage phase opens the exchange's link storage and enters a
 * large link update. It then re-initialises the monitor with the collected count and passes the
 * links and TargetPath to ImportProcessor.UpdateDataStore. The count that call returns becomes the
 * result message.
 */
#define ENABLE_TRACE

using WelmeLio.Core.Architecture.AsyncWorker;
using WelmeLio.Core.Architecture.Interface;
using WelmeLio.Core.Text.Serialisation;
using VelriTro.Engine.Actions.Exchange.Import.Helper;
using VelriTro.Engine.AsyncOperation.GUIOperation;
using VelriTro.Engine.Constant;
using VelriTro.Engine.Document;
using VelriTro.Engine.Exchange;
using VelriTro.Engine.Exchange.Import;
using VelriTro.Engine.Exchange.Import.Interfaces;
using VelriTro.Engine.Exchange.Model;
using VelriTro.Engine.Interfaces;
using VelriTro.Storage.Contract.Interface.Storage;
using VelriTro.Storage.Contract.Model.Storage;

namespace VelriTro.Engine.Actions.Exchange.Import.General
{
  internal class ImportExtractDirectParams : VelriTro.Engine.Actions.Exchange.Import.Interface.IImportSourceParams
  {
    public AsyncExchangeUpdate Exchange { get; set; }
    public string[] SourcePaths { get; set; }
    public string SourceText { get; set; }
    public ImportSource ImportSource { get; set; }
    public string TargetPath { get; set; }
    public bool UseSourcePath { get; set; }
  }

  /// <summary>
  /// Elements is Display, which combines Folders, Tags and LinkList, so those three views refresh
  /// after the import.
  /// </summary>
  public class ImportExtractDirectResult : IRefreshResult, IMessageResult, IRefreshResultCount
  {
    public string Message { get; set; }
    public DisplayElements Elements => DisplayElements.Display;
  }

  internal class ImportExtractDirectAction : IAsynAction<ImportExtractDirectParams, ImportExtractDirectResult>
  {
    public void Initialise(Monitor<ImportExtractDirectParams, ImportExtractDirectResult> monitor)
    { }

    public void Execute(Monitor<ImportExtractDirectParams, ImportExtractDirectResult> monitor)
    {
      LinkExCollection linkCollection = new LinkExCollection();
      int iCount = 0;

      monitor.SetMessageTemplate("Starting");
      linkCollection.ActionAdd = (LinkExCollection coll) => { monitor.UpdateProgress(coll.Count); };

      foreach (string sourcePath in monitor.Parameter.SourcePaths)
      {
        ISource stack = ImportHelper.CreateStack(sourcePath, monitor.Parameter, linkCollection);

        stack?.Process(monitor);

      }
      // The progress callback is detached before the monitor is re-initialised for the storage
      // phase.
      linkCollection.ActionAdd = null;


      using (IVelriTroStorage storage = monitor.Parameter.Exchange.LinkStorageOpen())
      {
        using (storage.EnterLargeLinkUpdate())
        {
          // The storage phase total is the number of links collected: 120 extracted links give a
          // total of 120.
          monitor.Initialise("Importing", linkCollection.Count);

          // Compared with the update action's call, null stands where the secret manager and the
          // destination tags go, and UseSourcePath is forwarded as the last argument.
          iCount = ImportProcessor.UpdateDataStore(monitor,
                                                   storage, null,
                                                   linkCollection, monitor.Parameter.TargetPath, null,
                                                   monitor.Parameter.UseSourcePath);
          monitor.SetMessageTemplate("Processed");
        }
      }

      // The message uses the count returned by UpdateDataStore, so 35 gives "35 links imported".
      monitor.Result = new ImportExtractDirectResult() { Message = $"{iCount} links imported" };
      monitor.SetMessageTemplate("Complete");
    }

    public void Abandon()
    { }
  }
}
