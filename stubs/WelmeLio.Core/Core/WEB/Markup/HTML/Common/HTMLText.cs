// Replacement of the maker's WelmeLio framework (not served): written from the project's callers.
using System.Net;

namespace WelmeLio.Core.WEB.Markup.HTML.Common
{
    /// <summary>Text put into HTML.</summary>
    public static class HTMLText
    {
        /// <summary>The text with the characters HTML gives a meaning (&lt; &gt; &amp; quotes) written as entities; null stays null.</summary>
        public static string HtmlEncode(string strText)
        {
            return WebUtility.HtmlEncode(strText);
        }
    }
}
