/*
 * Extracts links from each source path into one LinkExCollection, which becomes the result, and
 * writes nothing to storage. A non-empty SourceText is parsed as HTML. Otherwise ImportSource
 * picks the source and parser for the chain. Each chain adds links through its own buffer target
 * into the shared collection, and ActionAdd turns every addition into a progress update. ActionAdd
 * is cleared before the collection is handed back.
 */
#define ENABLE_TRACE

using WelmeLio.Core.Architecture.AsyncWorker;
using WelmeLio.Core.Architecture.Interface;
using WelmeLio.Core.Text.Serialisation;
using VelriTro.Engine.Actions.Exchange.Import.Helper;
using VelriTro.Engine.Exchange;
using VelriTro.Engine.Exchange.Import.Interfaces;
using VelriTro.Engine.Exchange.Model;

namespace VelriTro.Engine.Actions.Exchange.Import.General
{

  internal class ImportExtractParams : VelriTro.Engine.Actions.Exchange.Import.Interface.IImportSourceParams
  {
    public string[] SourcePaths { get; set; }
    public string SourceText { get; set; }
    public ImportSource ImportSource { get; set; }
  }

  public class ImportExtractResult
  {
    public LinkExCollection Links { get; set; }
  }

  internal class ImportExtractAction : IAsynAction<ImportExtractParams, ImportExtractResult>
  {
    public void Initialise(Monitor<ImportExtractParams, ImportExtractResult> monitor)
    { }

    public void Execute(Monitor<ImportExtractParams, ImportExtractResult> monitor)
    {
      LinkExCollection linkCollection = new LinkExCollection();
      monitor.SetMessageTemplate("Starting");
      linkCollection.ActionAdd = (LinkExCollection coll) => { monitor.UpdateProgress(coll.Count); };

      foreach (string sourcePath in monitor.Parameter.SourcePaths)
      {
        ISource stack = ImportHelper.CreateStack(sourcePath, monitor.Parameter, linkCollection);
        // ImportSource values with no source, such as WebPage, give a null chain, so that path
        // adds nothing.
        stack?.Process(monitor);

      }
      linkCollection.ActionAdd = null;

      monitor.Result = new ImportExtractResult() { Links = linkCollection };
      monitor.SetMessageTemplate("Complete");
    }


    public void Abandon()
    { }
  }
}
