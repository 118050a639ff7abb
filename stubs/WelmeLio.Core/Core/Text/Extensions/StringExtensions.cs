// Replacement of the maker's WelmeLio framework (not served): written from the project's callers.
namespace WelmeLio.Core.Text.Extensions
{
    public static class StringExtensions
    {
        /// <summary>First letter upper case, the rest lower case ("RSS" gives "Rss").</summary>
        public static string CaseCapitalise(this string strText)
        {
            if (string.IsNullOrEmpty(strText))
            {
                return strText;
            }

            return char.ToUpperInvariant(strText[0]) + strText.Substring(1).ToLowerInvariant();
        }
    }
}
