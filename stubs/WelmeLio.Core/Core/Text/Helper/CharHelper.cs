// Replacement of the maker's WelmeLio framework (not served): written from the project's callers.
using System.IO;

namespace WelmeLio.Core.Text.Helper
{
    /// <summary>Line break handling shared by the text splitters and table readers.</summary>
    internal static class CharHelper
    {
        public static bool IsLineBreak(char charTest)
        {
            return charTest == '\r' || charTest == '\n';
        }

        /// <summary>The line break starting with charBreak (already read): "\r\n" when a '\n' follows a '\r' (which is then read too).</summary>
        public static string ReadLineBreak(TextReader reader, char charBreak)
        {
            if (charBreak == '\r' && reader.Peek() == '\n')
            {
                reader.Read();
                return "\r\n";
            }

            return charBreak.ToString();
        }
    }
}
