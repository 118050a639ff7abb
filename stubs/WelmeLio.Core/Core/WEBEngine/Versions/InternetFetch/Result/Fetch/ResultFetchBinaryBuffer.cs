// Replacement of the maker's WelmeLio framework (not served): written from the project's callers.
using System.IO;
using WelmeLio.Core.WEBEngine.Versions.InternetFetch.Interface;

namespace WelmeLio.Core.WEBEngine.Versions.InternetFetch.Result.Fetch
{
    /// <summary>Keeps the content as bytes in memory, for the result to take with <see cref="DetatchBuffer"/>.</summary>
    public class ResultFetchBinaryBuffer : ResultFetch
    {
        private MemoryStream _buffer;

        public ResultFetchBinaryBuffer(IResourceReader resourceReader) : base(resourceReader)
        {
        }

        /// <summary>True while the content is held (read, and not yet detached).</summary>
        public bool HasBuffer => _buffer != null;

        /// <summary>Hands over the content, positioned at its start; the result keeps no reference. Null when already taken.</summary>
        public MemoryStream DetatchBuffer()
        {
            MemoryStream buffer = _buffer;
            _buffer = null;

            if (buffer != null)
            {
                buffer.Position = 0;
            }

            return buffer;
        }

        private protected override void ProcessContent(Stream content)
        {
            _buffer = ReadAll(content);
        }
    }
}
