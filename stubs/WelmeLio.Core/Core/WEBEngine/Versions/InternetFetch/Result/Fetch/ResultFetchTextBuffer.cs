// Replacement of the maker's WelmeLio framework (not served): written from the project's callers.
using System;
using System.IO;
using System.Text;
using WelmeLio.Core.WEBEngine.Versions.InternetFetch.Interface;

namespace WelmeLio.Core.WEBEngine.Versions.InternetFetch.Result.Fetch
{
    /// <summary>Keeps the content as decoded text.</summary>
    public class ResultFetchTextBuffer : ResultFetch, IDisposable
    {
        private readonly StringBuilder _textBuffer = new StringBuilder();

        public ResultFetchTextBuffer(IResourceReader resourceReader) : base(resourceReader)
        {
        }

        /// <summary>The content, decoded.</summary>
        public StringBuilder TextBuffer => _textBuffer;

        /// <summary>Lets go of the text once the caller has used it.</summary>
        public void Dispose()
        {
            _textBuffer.Clear();
        }

        private protected override void ProcessContent(Stream content)
        {
            using (TextReader reader = OpenText(content))
            {
                char[] acChunk = new char[16384];
                int iRead;
                while ((iRead = reader.Read(acChunk, 0, acChunk.Length)) > 0)
                {
                    _textBuffer.Append(acChunk, 0, iRead);
                }
            }
        }
    }
}
