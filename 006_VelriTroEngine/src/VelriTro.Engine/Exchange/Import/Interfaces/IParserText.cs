/*
 * Parser stage of an import chain: it reads text from a TextReader, with the calling ISourceText
 * and a monitor, and writes links to its Target.
 */
using System.IO;
using WelmeLio.Core.Architecture.Interface;

namespace VelriTro.Engine.Exchange.Import.Interfaces
{
  public interface IParserText
  {
    IBufferTarget Target { get; }
    void ParseText(IMonitor monitor, ISourceText sourceText, TextReader textReader);
    void Close();
  }
}
