/*
 * Serves a string as a text source through the IReaderText interface. Open creates a StringReader
 * over the whole string, optionally after handing a separate throwaway reader to a pre-scan
 * callback, and Dispose or Close releases it. Size, Position, Compressed and ContentType are fixed
 * values or derived from the string; they are not tracked while reading.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Text;

using WelmeLio.Core.IO.Helper;
using WelmeLio.Core.Text.TextFile;
using WelmeLio.Core.WEB.Common.MIMETypes;

using VelriTro.Engine.ExchangeEdit.Adapter;
using VelriTro.Engine.ExchangeEdit.Interface;
using VelriTro.Engine.ExchangeEdit.Helper;

namespace VelriTro.Engine.ExchangeEdit.Container.Reader
{
    public class ReaderText_Buffer : IReaderText
    {
        private bool _bDisposed;
        private readonly string _strSource;
        private readonly Encoding _encodingDocument;
        private StringReader _textReader;
        private MIMEType _contentType = new MIMEType(WelmeLio.Core.Text.Serialisation.Shared.FileDisposition.TEXT, "csv");

        public ReaderText_Buffer(string strSource)
        {
            _strSource = strSource;
        }

        public void Dispose()
        {
            DisposeObject(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// The bDisposing flag follows the usual dispose pattern: the managed reader is released
        /// only on an explicit Dispose, never from the finalizer.
        /// </summary>
        protected virtual void DisposeObject(bool bDisposing)
        {
            if (!_bDisposed)
            {
                if (bDisposing)
                {
                    if (_textReader != null)
                    {
                        _textReader.Dispose();
                        _textReader = null;
                    }
                }
            }
            _bDisposed = true;
        }

        protected bool Disposed
        {
            get { return _bDisposed; }
        }

        protected void _CheckDisposed()
        {
            if (_bDisposed)
            {
                throw new ObjectDisposedException(GetType().FullName);
            }
        }

        ~ReaderText_Buffer()
        {
            DisposeObject(false);
        }

        public bool? Compressed
        {
            get { return false; }
        }

        public TextReader Reader
        {
            get { return _textReader; }
        }

        public MIMEType ContentType
        {
            get { return _contentType; }
        }

        public Encoding EncodingDocument
        {
            get { return _encodingDocument; }
        }

        /// <summary>
        /// Counts the characters of the source string, not encoded bytes.
        /// </summary>
        public long? Size
        {
            get { return _strSource.Length; }
        }

        /// <summary>
        /// Always 0, so progress based on Position does not advance for buffer sources.
        /// </summary>
        public long? Position
        {
            get { return 0; }
        }

        /// <summary>
        /// A second call does nothing while the reader is open. The callback gets its own
        /// StringReader, which is disposed afterwards, so the main reader still starts at the first
        /// character whatever the callback consumed.
        /// </summary>
        public void Open(Action<TextReader> postOpenProcess = null)
        {
            if (_textReader != null)
                return;

            if (postOpenProcess != null)
            {
                using (StringReader textReaderPos = new StringReader(_strSource))
                {
                    postOpenProcess(textReaderPos);
                }
            }

            _textReader = new StringReader(_strSource);
        }

        public void Close()
        {
            Dispose();
        }

    }
}
