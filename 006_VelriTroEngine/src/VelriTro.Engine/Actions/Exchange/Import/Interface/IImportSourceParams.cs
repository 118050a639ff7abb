/*
 * Lets ImportHelper pick an extract chain from either parameter class through its SourceText and
 * ImportSource.
 */
using VelriTro.Engine.Exchange;

namespace VelriTro.Engine.Actions.Exchange.Import.Interface
{
  internal interface IImportSourceParams
  {
    string SourceText { get; set; }
    ImportSource ImportSource { get; set; }
  }
}
