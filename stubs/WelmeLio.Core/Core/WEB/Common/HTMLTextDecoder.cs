// Replacement of the maker's WelmeLio framework (not served): written from the project's callers.
using System.Net;

namespace WelmeLio.Core.WEB.Common
{
    /// <summary>Turns HTML character references (&amp;amp;, &amp;#39;, &amp;eacute; ...) into text.</summary>
    public class HTMLTextDecoder
    {
        /// <summary>Decodes the character references once; null stays null.</summary>
        public string Decode(string strText)
        {
            if (string.IsNullOrEmpty(strText) || strText.IndexOf('&') < 0) return strText;
            return WebUtility.HtmlDecode(strText);
        }

        /// <summary>Decodes repeatedly (for text encoded more than once) until it no longer changes, at most iMaxCount times.</summary>
        public string DecodeIterate(string strText, int iMaxCount)
        {
            if (strText == null) return string.Empty;

            string strCurrent = strText;
            for (int ii = 0; ii < iMaxCount; ii++)
            {
                string strNext = Decode(strCurrent);
                if (strNext == strCurrent) break;
                strCurrent = strNext;
            }
            return strCurrent;
        }
    }
}
