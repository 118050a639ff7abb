/*
 * Head of an import chain. Process runs the chain with a monitor.
 */
using WelmeLio.Core.Architecture.Interface;

namespace VelriTro.Engine.Exchange.Import.Interfaces
{
  public interface ISource
  {
    void Process(IMonitor monitor);
  }
}
