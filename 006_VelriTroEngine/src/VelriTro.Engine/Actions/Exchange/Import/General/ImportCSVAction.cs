/*
 * Runs a CSV import as an async action and returns the parsed links without writing them to
 * storage. For each path in SourcePaths, ImportHelper builds a chain of source, CSV parser and
 * buffer target, using the CSV configuration and the column mappings. The monitor then processes
 * that chain. Every chain adds into one shared LinkExCollection, whose ActionAdd callback reports
 * the growing count as progress. The callback is cleared once all paths are done.
 */
#define ENABLE_TRACE

using System.Collections.Generic;
using WelmeLio.Core.Architecture.AsyncWorker;
using WelmeLio.Core.Architecture.Interface;
using WelmeLio.Core.Text.Serialisation;
using VelriTro.Engine.Actions.Exchange.Import.Helper;
using VelriTro.Engine.Exchange.Import.Interfaces;
using VelriTro.Engine.Exchange.Model;
using VelriTro.Engine.ExchangeEdit.Configuration;

namespace VelriTro.Engine.Actions.Exchange.Import.General
{
  /// <summary>
  /// Inputs for one CSV run: the same SourceText, Configuration and SourceMappings are passed for
  /// every path in SourcePaths.
  /// </summary>
  internal class ImportCSVParams
  {
    public string[] SourcePaths { get; set; }
    public string SourceText { get; set; }
    public ConfigurationCSV Configuration { get; set; }
    public Dictionary<string, int[]> SourceMappings { get; set; }
  }

  public class ImportCSVResult
  {
    public LinkExCollection Links { get; set; }
  }

  internal class ImportCSVAction : IAsynAction<ImportCSVParams, ImportCSVResult>
  {
    public void Initialise(Monitor<ImportCSVParams, ImportCSVResult> monitor)
    { }

    public void Execute(Monitor<ImportCSVParams, ImportCSVResult> monitor)
    {
      LinkExCollection linkCollection = new LinkExCollection();
      monitor.SetMessageTemplate("Starting");
      linkCollection.ActionAdd = (LinkExCollection coll) => { monitor.UpdateProgress(coll.Count); };

      foreach (string sourcePath in monitor.Parameter.SourcePaths)
      {
        ISource stack = ImportHelper.CreateStack(sourcePath,
          monitor.Parameter.SourceText, monitor.Parameter.Configuration, monitor.Parameter.SourceMappings,
          linkCollection);

        // The chain is null when both the path and SourceText are empty, and that path is then
        // skipped. When both are set, the file at the path is read instead of the text.
        stack?.Process(monitor);

      }
      linkCollection.ActionAdd = null;

      monitor.Result = new ImportCSVResult() { Links = linkCollection };
      monitor.SetMessageTemplate("Complete");
    }


    public void Abandon()
    { }
  }
}
