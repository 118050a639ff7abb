/*
 * Text output with its encoding. It is opened, written with WriteASCII, and closed with a success
 * flag.
 */
using System.IO;
using System.Text;

namespace VelriTro.Engine.ExchangeEdit.Interface
{
  public interface IWriterText
  {
    TextWriter Output { get; }
    Encoding TextEncoding { get; }

    void OutputOpen();
    void OutputClose(bool bSucessful);
    void WriteASCII(string textOut);
  }
}
