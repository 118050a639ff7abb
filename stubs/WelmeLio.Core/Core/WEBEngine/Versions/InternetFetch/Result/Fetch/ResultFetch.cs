// Replacement of the maker's WelmeLio framework (not served): written from the project's callers.
using System;
using System.IO;
using System.Threading;
using WelmeLio.Core.WEBEngine.Versions.Encoding;
using WelmeLio.Core.WEBEngine.Versions.Encoding.Interface;
using WelmeLio.Core.WEBEngine.Versions.InternetFetch.Interface;
using WelmeLio.Core.WEBEngine.Versions.InternetFetch.Result.Shared;

namespace WelmeLio.Core.WEBEngine.Versions.InternetFetch.Result.Fetch
{
    /// <summary>A successful answer whose content is read and processed by the result.</summary>
    public abstract class ResultFetch : ResultBase
    {
        /// <summary>Content beyond this many bytes is not read (the result sees it truncated).</summary>
        public const long MaxContentLength = 16L * 1024 * 1024;

        private ITextEncodingDetector _encodingDetector;

        protected ResultFetch(IResourceReader resourceReader) : base(resourceReader)
        {
        }

        /// <summary>Bytes of content read.</summary>
        public long ContentRead { get; private set; }

        /// <summary>True when the content was longer than <see cref="MaxContentLength"/> and was cut.</summary>
        public bool ContentTruncated { get; private set; }

        /// <summary>The encoding the text was decoded with (null for binary results).</summary>
        public System.Text.Encoding TextEncoding { get; private set; }

        /// <summary>Reads and processes the content stream.</summary>
        private protected abstract void ProcessContent(Stream content);

        internal void ReadContent(Stream content, ITextEncodingDetector encodingDetector)
        {
            _encodingDetector = encodingDetector;
            ProcessContent(content ?? Stream.Null);
        }

        // ==================== Helpers for the result classes ==================== //

        /// <summary>Copies the content into memory (up to <see cref="MaxContentLength"/>), positioned at its start.</summary>
        private protected MemoryStream ReadAll(Stream content)
        {
            MemoryStream buffer = new MemoryStream();
            byte[] abChunk = new byte[81920];
            CancellationToken cancellation = Cancellation;

            while (true)
            {
                cancellation.ThrowIfCancellationRequested();

                int iWant = (int)Math.Min(abChunk.Length, MaxContentLength - buffer.Length);
                if (iWant <= 0)
                {
                    ContentTruncated = content.ReadByte() >= 0;
                    break;
                }

                int iRead = content.ReadAsync(abChunk, 0, iWant, cancellation).GetAwaiter().GetResult();
                if (iRead <= 0)
                {
                    break;
                }

                buffer.Write(abChunk, 0, iRead);
            }

            ContentRead = buffer.Length;
            buffer.Position = 0;
            return buffer;
        }

        /// <summary>Reads the content and opens it as text in the encoding the server, the document or detection gives.</summary>
        private protected TextReader OpenText(Stream content)
        {
            MemoryStream buffer = ReadAll(content);
            byte[] abContent = buffer.GetBuffer();

            ITextEncodingDetector detector = _encodingDetector ?? new TextEncodingDetector();
            TextEncoding = detector.Detect(abContent, (int)buffer.Length, ResourceReader.CharacterSet, out int iPreamble);

            buffer.Position = iPreamble;
            return new StreamReader(buffer, TextEncoding, false);
        }
    }
}
