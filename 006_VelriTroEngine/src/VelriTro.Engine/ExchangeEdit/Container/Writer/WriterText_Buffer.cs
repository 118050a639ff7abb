/*
 * Collects written text in a StringBuilder and hands it to a callback on successful close.
 * OutputOpen must come first: until then Output is null and WriteASCII does nothing. OutputClose
 * clears the builder and releases the writer whether or not the write succeeded, so the same
 * instance can be opened again.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;

using WelmeLio.Core.Text.Extensions;

using VelriTro.Engine.ExchangeEdit.Interface;

namespace VelriTro.Engine.ExchangeEdit.Container.Writer
{
    public class WriterText_Buffer : IWriterText
    {
        private readonly Encoding _encText;
        private readonly LineBreak.Format _lineSeperator;
        private readonly StringBuilder _bufferOut;
        private StringWriter _writerOut;
        private readonly Action<string> _actionResult;

        public WriterText_Buffer(Encoding encText, LineBreak.Format lineSeperator, Action<string> actionResult)
        {
            _encText = encText;
            _lineSeperator = lineSeperator;
            _actionResult = actionResult;
            _bufferOut = new StringBuilder();
        }

        public Encoding TextEncoding
        {
            get { return _encText; }
        }

        public TextWriter Output
        {
            get { return _writerOut; }
        }

        public virtual void OutputOpen()
        {
            if (_writerOut != null)
                return;
            _writerOut = new StringWriter(_bufferOut);
            // NewLine follows the configured line-break format, so WriteLine calls emit that
            // separator.
            _writerOut.NewLine = _lineSeperator.FormatToString();
        }

        public virtual void OutputClose(bool bSucessful)
        {
            if (_writerOut == null)
                return;

            if (bSucessful)
                _actionResult.Invoke(_bufferOut.ToString());

            _bufferOut.Length = 0;
            _writerOut.Dispose();
            _writerOut = null;
        }

        /// <summary>
        /// Appends raw text straight into the builder. Flushing first keeps any text already
        /// written through Output ahead of it.
        /// </summary>
        public void WriteASCII(string textOut)
        {
            if (_writerOut == null)
                return;

            _writerOut.Flush();
            _bufferOut.Append(textOut);
        }

    }
}
