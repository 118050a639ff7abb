// Replacement of the maker's WelmeLio framework (not served): written from the project's callers.
using System;
using System.IO;

namespace WelmeLio.Core.IO.Helper
{
    /// <summary>
    /// A read-only stream over another (which need not seek) that records what it reads, so that the reader may go
    /// back to an earlier position (Rollback) and read the same bytes again. Recording stops once Rollback is called
    /// with bRecord false, and the recorded bytes are dropped when they have all been read again.
    /// </summary>
    public class StreamRollback : Stream
    {
        private readonly Stream _streamSource;
        private byte[] _abBuffer = new byte[4096];
        private int _iBufferLength;
        private bool _bBufferDropped;
        private bool _bRecording = true;
        private long _lPosition;

        /// <summary>Reads from the source stream, which is disposed with this one.</summary>
        public StreamRollback(Stream streamSource)
        {
            _streamSource = streamSource ?? throw new ArgumentNullException(nameof(streamSource));
        }

        /// <summary>Goes back (or forward, within what was read) to a position, and keeps or stops recording.</summary>
        public void Rollback(long lPosition, bool bRecord)
        {
            if (_bBufferDropped || lPosition < 0 || lPosition > _iBufferLength)
            {
                throw new InvalidOperationException($"Cannot roll back to position {lPosition}: only the first {_iBufferLength} bytes were kept.");
            }

            _lPosition = lPosition;
            _bRecording = bRecord;
        }

        public override bool CanRead => true;

        public override bool CanSeek => false;

        public override bool CanWrite => false;

        /// <summary>The length of the source stream (when it knows it).</summary>
        public override long Length => _streamSource.Length;

        public override long Position
        {
            get => _lPosition;
            set => Rollback(value, _bRecording);
        }

        public override int Read(byte[] buffer, int offset, int count)
        {
            if (!_bBufferDropped && _lPosition < _iBufferLength)
            {
                int iCopy = (int)Math.Min(count, _iBufferLength - _lPosition);
                Buffer.BlockCopy(_abBuffer, (int)_lPosition, buffer, offset, iCopy);
                _lPosition += iCopy;
                return iCopy;
            }

            if (!_bRecording && !_bBufferDropped)
            {
                _abBuffer = null;
                _bBufferDropped = true;
            }

            int iRead = _streamSource.Read(buffer, offset, count);

            if (!_bBufferDropped && iRead > 0)
            {
                if (_iBufferLength + iRead > _abBuffer.Length)
                {
                    Array.Resize(ref _abBuffer, Math.Max(_abBuffer.Length * 2, _iBufferLength + iRead));
                }

                Buffer.BlockCopy(buffer, offset, _abBuffer, _iBufferLength, iRead);
                _iBufferLength += iRead;
            }

            _lPosition += iRead;
            return iRead;
        }

        public override void Flush()
        {
        }

        public override long Seek(long offset, SeekOrigin origin)
        {
            throw new NotSupportedException("StreamRollback goes back with Rollback, not Seek.");
        }

        public override void SetLength(long value)
        {
            throw new NotSupportedException();
        }

        public override void Write(byte[] buffer, int offset, int count)
        {
            throw new NotSupportedException();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                _streamSource.Dispose();
            }

            _abBuffer = null;
            base.Dispose(disposing);
        }
    }
}
