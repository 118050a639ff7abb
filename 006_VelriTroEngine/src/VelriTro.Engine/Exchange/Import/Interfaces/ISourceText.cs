/*
 * Text source in an import chain that also exposes a name and an offset path.
 */
using WelmeLio.Core.Architecture.Interface;

namespace VelriTro.Engine.Exchange.Import.Interfaces
{
  public interface ISourceText : ISource
  {
    string Name { get; }
    string OffsetPath { get; }
  }
}
