// Replacement of the maker's WelmeLio framework (not served): written from the project's callers.
using System.Globalization;

namespace WelmeLio.Core.Text.Cleaner
{
    /// <summary>
    /// Cleans text down to its words: like TextCleanerSpace, and invisible format characters (zero-width spaces,
    /// joiners, byte order marks, soft hyphens) are removed.
    /// </summary>
    public class TextCleanerWord : TextCleanerSpace
    {
        public TextCleanerWord(string strSeparator)
            : base(strSeparator)
        {
        }

        protected override bool IsDropped(char charTest)
        {
            return CharUnicodeInfo.GetUnicodeCategory(charTest) == UnicodeCategory.Format;
        }
    }
}
