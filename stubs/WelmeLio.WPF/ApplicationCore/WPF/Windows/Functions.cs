// Replacement of the maker's WelmeLio framework (not served): written from the project's callers.
using System;
using System.Globalization;
using System.Text;
using System.Windows;
using WelmeLio.Core.WEB.Common;

namespace WelmeLio.ApplicationCore.WPF.Windows
{
    /// <summary>Windows clipboard HTML (CF_HTML): writing a fragment with its headers and reading one back.</summary>
    public static class Functions
    {
        /// <summary>Name under which ExtractHTMLExchangeHeaders returns the HTML fragment.</summary>
        public const string CONTENT_KEY = "#Content#";

        private const string START_FRAGMENT = "<!--StartFragment-->";
        private const string END_FRAGMENT = "<!--EndFragment-->";

        /// <summary>Adds the HTML (a whole page or a fragment) to the data object as CF_HTML.</summary>
        public static void CopyHtmlToDataObject(IDataObject dataObject, string strHTML)
        {
            if (dataObject == null)
            {
                return;
            }

            dataObject.SetData(DataFormats.Html, CreateCFHtml(strHTML ?? string.Empty));
        }

        /// <summary>
        /// Reads CF_HTML: its headers (Version, SourceURL, ...) by name and the fragment under CONTENT_KEY.
        /// Text without headers is returned whole as the fragment.
        /// </summary>
        public static ParameterBag ExtractHTMLExchangeHeaders(string strCFHtml)
        {
            ParameterBag bagHeaders = new ParameterBag();
            string strText = strCFHtml ?? string.Empty;

            int iPosition = 0;
            while (iPosition < strText.Length && strText[iPosition] != '<')
            {
                int iLineEnd = strText.IndexOf('\n', iPosition);
                if (iLineEnd < 0)
                {
                    iLineEnd = strText.Length;
                }

                string strLine = strText.Substring(iPosition, iLineEnd - iPosition).TrimEnd('\r');
                int iColon = strLine.IndexOf(':');
                if (iColon <= 0)
                {
                    break;
                }

                bagHeaders.SetValue(strLine.Substring(0, iColon).Trim(), strLine.Substring(iColon + 1).Trim());
                iPosition = iLineEnd + 1;
            }

            bagHeaders.SetValue(CONTENT_KEY, ExtractFragment(strText, bagHeaders));
            return bagHeaders;
        }

        private static string ExtractFragment(string strText, ParameterBag bagHeaders)
        {
            // offsets are counted in UTF-8 bytes
            byte[] arrBytes = Encoding.UTF8.GetBytes(strText);
            int iStart = ParseOffset(bagHeaders["StartFragment"]);
            int iEnd = ParseOffset(bagHeaders["EndFragment"]);
            if (iStart >= 0 && iEnd >= iStart && iEnd <= arrBytes.Length)
            {
                return Encoding.UTF8.GetString(arrBytes, iStart, iEnd - iStart);
            }

            int iMarkStart = strText.IndexOf(START_FRAGMENT, StringComparison.OrdinalIgnoreCase);
            int iMarkEnd = strText.IndexOf(END_FRAGMENT, StringComparison.OrdinalIgnoreCase);
            if (iMarkStart >= 0 && iMarkEnd > iMarkStart)
            {
                iMarkStart += START_FRAGMENT.Length;
                return strText.Substring(iMarkStart, iMarkEnd - iMarkStart);
            }

            int iHtml = strText.IndexOf('<');
            return iHtml < 0 ? strText : strText.Substring(iHtml);
        }

        private static int ParseOffset(string strValue)
        {
            int iValue;
            if (string.IsNullOrEmpty(strValue) || !int.TryParse(strValue, NumberStyles.Integer, CultureInfo.InvariantCulture, out iValue))
            {
                return -1;
            }

            return iValue;
        }

        private static string CreateCFHtml(string strHTML)
        {
            string strFragment = strHTML;
            string strBefore;
            string strAfter;

            int iBodyOpen = strHTML.IndexOf("<body", StringComparison.OrdinalIgnoreCase);
            int iBodyOpenEnd = iBodyOpen < 0 ? -1 : strHTML.IndexOf('>', iBodyOpen);
            int iBodyClose = strHTML.LastIndexOf("</body", StringComparison.OrdinalIgnoreCase);
            if (iBodyOpenEnd >= 0 && iBodyClose > iBodyOpenEnd)
            {
                strBefore = strHTML.Substring(0, iBodyOpenEnd + 1);
                strFragment = strHTML.Substring(iBodyOpenEnd + 1, iBodyClose - iBodyOpenEnd - 1);
                strAfter = strHTML.Substring(iBodyClose);
            }
            else
            {
                strBefore = "<html><body>";
                strAfter = "</body></html>";
            }

            const string HEADER_FORMAT = "Version:0.9\r\nStartHTML:{0:D10}\r\nEndHTML:{1:D10}\r\nStartFragment:{2:D10}\r\nEndFragment:{3:D10}\r\n";
            int iHeaderLength = Encoding.UTF8.GetByteCount(string.Format(CultureInfo.InvariantCulture, HEADER_FORMAT, 0, 0, 0, 0));

            int iStartHtml = iHeaderLength;
            int iStartFragment = iStartHtml + Encoding.UTF8.GetByteCount(strBefore + START_FRAGMENT);
            int iEndFragment = iStartFragment + Encoding.UTF8.GetByteCount(strFragment);
            int iEndHtml = iEndFragment + Encoding.UTF8.GetByteCount(END_FRAGMENT + strAfter);

            return string.Format(CultureInfo.InvariantCulture, HEADER_FORMAT, iStartHtml, iEndHtml, iStartFragment, iEndFragment)
                + strBefore + START_FRAGMENT + strFragment + END_FRAGMENT + strAfter;
        }
    }
}
