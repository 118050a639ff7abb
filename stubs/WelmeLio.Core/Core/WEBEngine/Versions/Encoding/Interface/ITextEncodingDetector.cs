// Replacement of the maker's WelmeLio framework (not served): written from the project's callers.
namespace WelmeLio.Core.WEBEngine.Versions.Encoding.Interface
{
    /// <summary>Chooses the character encoding of fetched text.</summary>
    public interface ITextEncodingDetector
    {
        /// <summary>
        /// The encoding of <paramref name="abContent"/> (its first <paramref name="iCount"/> bytes), given the charset
        /// the server declared (null when none); also returns the length of a byte order mark to skip.
        /// </summary>
        System.Text.Encoding Detect(byte[] abContent, int iCount, string strDeclaredCharset, out int iPreambleLength);
    }
}
