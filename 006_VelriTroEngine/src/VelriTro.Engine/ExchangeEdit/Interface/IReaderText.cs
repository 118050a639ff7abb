/*
 * Disposable wrapper around a TextReader that exposes its content type and document encoding. Open
 * takes an optional callback that receives the reader. Size and Position are nullable, so either
 * may be unknown.
 */
using System;
using System.IO;
using System.Text;

using WelmeLio.Core.WEB.Common.MIMETypes;

namespace VelriTro.Engine.ExchangeEdit.Interface
{
  public interface IReaderText : IDisposable
  {
    TextReader Reader { get; }
    MIMEType ContentType { get; }
    Encoding EncodingDocument { get; }
    long? Size { get; }
    long? Position { get; }

    void Open(Action<TextReader>  postOpenProcess = null);
    void Close();
  }
}
