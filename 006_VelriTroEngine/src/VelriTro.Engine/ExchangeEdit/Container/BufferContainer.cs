/*
 * Keeps CSV text in memory. Readers read the current BufferText, and writers deliver their
 * finished text back through _UpdateResult, which replaces BufferText.
 */
using System.Text;

using WelmeLio.Core.Text.Extensions;

using VelriTro.Engine.ExchangeEdit.Container.Reader;
using VelriTro.Engine.ExchangeEdit.Container.Writer;
using VelriTro.Engine.ExchangeEdit.Interface;

namespace VelriTro.Engine.ExchangeEdit.Container
{
    public class BufferContainer : IContainer
    {
        private string _bufferText;

        public BufferContainer()
        { }
        public BufferContainer(string bufferText)
        {
            _bufferText = bufferText;
        }

        public string BufferText
        {
            get { return _bufferText; }
            set { _bufferText = value; }
        }

        /// <summary>
        /// The encoding argument is not used, since the source is already a string.
        /// </summary>
        public IReaderText CreateReader(Encoding encText)
        {
            return new ReaderText_Buffer(_bufferText);
        }

        public IWriterText CreateWriter(Encoding encText, LineBreak.Format lineSeperator)
        {
            return new WriterText_Buffer(encText, lineSeperator, _UpdateResult);
        }

        /// <summary>
        /// Passed to WriterText_Buffer as its result callback, so it runs only when that writer is
        /// closed successfully.
        /// </summary>
        private void _UpdateResult(string output)
        {
            _bufferText = output;
        }

    }
}
