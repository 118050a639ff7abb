/*
 * Creates text readers and writers for a given encoding; a writer also takes a line-break format.
 */
using System.Text;

using static WelmeLio.Core.Text.Extensions.LineBreak;

namespace VelriTro.Engine.ExchangeEdit.Interface
{
  public interface IContainer
  {
    IReaderText CreateReader(Encoding encText);
    IWriterText CreateWriter(Encoding encText, Format lineSeperator);
  }
}
