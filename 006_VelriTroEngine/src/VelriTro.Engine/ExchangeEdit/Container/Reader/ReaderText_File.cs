/*
 * Opens a file as a text source, decompressing gzip content and detecting the text encoding when
 * none was supplied. Open stacks the streams in this order: the FileStream, a StreamRollback for
 * the gzip probe, an optional GZipStream, a second StreamRollback over the readable data for
 * encoding detection and re-reading, and finally a StreamReader. Disposal releases them from the
 * reader down to the file. Size and Position come from the raw file layer, so for a compressed
 * file they count compressed bytes.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Text;

using WelmeLio.Core.IO.Helper;
using WelmeLio.Core.Text.TextFile;
using WelmeLio.Core.WEB;
using WelmeLio.Core.WEB.Common.MIMETypes;
using VelriTro.Engine.ExchangeEdit.Interface;
using VelriTro.Engine.ExchangeEdit.Helper;

namespace VelriTro.Engine.ExchangeEdit.Container.Reader
{
    public class ReaderText_File : IReaderText
    {
        /// <summary>
        /// A 64 KiB buffer used for the FileStream and for both StreamReaders.
        /// </summary>
        private const int BUFFER_SIZE = 64 * 1024;

        private bool _bDisposed;
        private readonly string _strFileName;
        private bool _compressed;
        private Encoding _encodingDocument;

        private Stream _streamFile;
        private StreamRollback _streamRollbackFile;

        private Stream _streamCompressed;
        private Stream _streamRead;

        private StreamRollback _streamRollbackText;
        private TextReader _textReader;

        private MIMEType _contentType;

        public ReaderText_File(string strFileName, Encoding encText)
        {
            _strFileName = strFileName;
            _encodingDocument = encText;
        }

        private ReaderText_File(TextReader textReader)
        {
            _textReader = textReader;
        }

        public void Dispose()
        {
            DisposeObject(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Each wrapper is disposed before the stream beneath it, from the StreamReader down to the
        /// FileStream. The finalizer path releases nothing.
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

                    if (_streamRollbackText != null)
                    {
                        _streamRollbackText.Dispose();
                        _streamRollbackText = null;
                    }

                    if (_streamCompressed != null)
                    {
                        _streamCompressed.Dispose();
                        _streamCompressed = null;
                    }

                    if (_streamRollbackFile != null)
                    {
                        _streamRollbackFile.Dispose();
                        _streamRollbackFile = null;
                    }

                    if (_streamFile != null)
                    {
                        _streamFile.Dispose();
                        _streamFile = null;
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

        ~ReaderText_File()
        {
            DisposeObject(false);
        }

        public TextReader Reader
        {
            get { return _textReader; }
        }

        public MIMEType ContentType
        {
            get { return (_contentType); }
        }

        public bool? Compressed
        {
            get { return _compressed; }
        }

        public Encoding EncodingDocument
        {
            get { return _encodingDocument; }
        }

        /// <summary>
        /// Null until Open has created the file layer.
        /// </summary>
        public long? Size
        {
            get { return _streamRollbackFile?.Length; }
        }

        public long? Position
        {
            get { return _streamRollbackFile?.Position; }
        }

        /// <summary>
        /// Returns at once if the reader is already open.
        /// </summary>
        public void Open(Action<TextReader> postOpenProcess = null)
        {
            if (_textReader != null)
                return;

            int offset = 0;

            // FileShare.Read lets other readers open the file at the same time but keeps writers
            // out.
            _streamFile = new FileStream(_strFileName, FileMode.Open, FileAccess.Read, FileShare.Read, BUFFER_SIZE);
            _streamRollbackFile = new StreamRollback(_streamFile);

            // The gzip probe consumes bytes from the start of the file, so the stream is rolled
            // back to offset 0 before anything else reads it.
            _compressed = CompressionHelper.IsPossiblyGZippedStream(_streamRollbackFile);
            _streamRollbackFile.Rollback(0, false);

            if (_compressed)
            {
                _streamCompressed = new GZipStream(_streamRollbackFile, CompressionMode.Decompress);
                _streamRead = _streamCompressed;
                // The content type is looked up from the name after RemoveCompressedExtension, so
                // it follows the name of the packed content rather than the compressed file's
                // name.
                _contentType = MIMETypeHelper.FromFileName(CompressionHelper.RemoveCompressedExtension(_strFileName));
            }
            else
            {
                _streamRead = _streamRollbackFile;
                _contentType = MIMETypeHelper.FromFileName(_strFileName);
            }

            // When gzip is used, this second rollback layer sits over the decompressed data. It
            // lets detection and the pre-scan callback read ahead and then rewind.
            _streamRollbackText = new StreamRollback(_streamRead);

            //Does not track the position correctly,
            // we have to partially decompress to find the position

            if (_encodingDocument == null)
            {
                // The offset where text starts is StartPosition when no preamble string is
                // reported. Otherwise it is the preamble length plus one; for example, a
                // 3-character preamble gives offset 4.
                TextFileEncoding.EncodingSupported encodingDetected = TextFileEncoding.DetectFileEncoding(_streamRollbackText, TextFileEncoding.EncodingSupported.UTF8, out int StartPosition, out string strPreamble);
                _encodingDocument = EncodingHelper.CreateEncodingWithFallback(encodingDetected, encodingDetected);

                if (string.IsNullOrEmpty(strPreamble))
                    offset = StartPosition;
                else
                    offset = (strPreamble.Length + 1);
            }

            if (postOpenProcess != null)
            {
                // The pre-scan reader is created with leaveOpen true, so disposing it leaves the
                // rollback stream usable for the main reader.
                _streamRollbackText.Rollback(offset, true);

                using (StreamReader textReaderPos = new StreamReader(_streamRollbackText, _encodingDocument, false, BUFFER_SIZE, true))
                {
                    postOpenProcess(textReaderPos);
                }
            }

            // Rewinding to the same offset makes the main reader start at the first text character
            // however much the callback consumed. Byte-order-mark detection is off because the
            // encoding is already fixed by this point.
            _streamRollbackText.Rollback(offset, false);
            _textReader = new StreamReader(_streamRollbackText, _encodingDocument, false, BUFFER_SIZE, true);
        }

        public void Close()
        {
            Dispose();
        }
    }
}
