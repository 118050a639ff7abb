/*
 * Binds a file path to its reader and writer. Reading goes through ReaderText_File, which can
 * detect gzip content and the text encoding. Writing goes through WriterText_FileSafe, which
 * writes a temporary file and swaps it in only on success.
 */
using System.Text;

using WelmeLio.Core.Text.Extensions;

using VelriTro.Engine.ExchangeEdit.Container.Reader;
using VelriTro.Engine.ExchangeEdit.Container.Writer;
using VelriTro.Engine.ExchangeEdit.Interface;

namespace VelriTro.Engine.ExchangeEdit.Container
{
    public class FileContainer : IContainer
    {
        private readonly string _fileName;

        public FileContainer(string fileName)
        {
            _fileName = fileName;
        }

        public string FileName
        {
            get { return _fileName; }
        }

        public IReaderText CreateReader(Encoding encText)
        {
            return new ReaderText_File(_fileName, encText);
        }

        public IWriterText CreateWriter(Encoding encText, LineBreak.Format lineSeperator)
        {
            return new WriterText_FileSafe(_fileName, encText, lineSeperator);
        }

    }
}
