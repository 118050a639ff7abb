// Replacement of the maker's WelmeLio framework (not served): written from the project's callers.
using System;

namespace WelmeLio.Core.WEB.Common
{
    /// <summary>Reads a data: address ("data:image/png;base64,iVBOR..."): its media type, encoding and payload.</summary>
    public class DataURLParser
    {
        /// <summary>The media type given, "text/plain" when none (as RFC 2397 says).</summary>
        public string MIMEType { get; private set; }

        /// <summary>The parameters after the media type other than the encoding ("charset=utf-8"), joined by ';'.</summary>
        public string Parameters { get; private set; }

        /// <summary>"base64" for base64 data; empty for percent-encoded data.</summary>
        public string EncodingType { get; private set; }

        /// <summary>The data after the comma (as written), when asked for.</summary>
        public string DataPayload { get; private set; }

        /// <summary>Reads a data address; false when the text is not one. bKeepPayload keeps the data in DataPayload.</summary>
        public bool ProcessURL(string strURL, bool bKeepPayload)
        {
            MIMEType = null;
            Parameters = string.Empty;
            EncodingType = string.Empty;
            DataPayload = null;

            if (string.IsNullOrEmpty(strURL)) return false;

            string strValue = strURL.TrimStart();
            if (!strValue.StartsWith("data:", StringComparison.OrdinalIgnoreCase)) return false;

            int iComma = strValue.IndexOf(',', 5);
            if (iComma < 0) return false;

            string[] arrHeader = strValue.Substring(5, iComma - 5).Split(';');
            string strMediaType = arrHeader[0].Trim();
            MIMEType = strMediaType.Length == 0 ? "text/plain" : strMediaType.ToLowerInvariant();

            for (int ii = 1; ii < arrHeader.Length; ii++)
            {
                string strParameter = arrHeader[ii].Trim();
                if (strParameter.Length == 0) continue;
                if (strParameter.Equals("base64", StringComparison.OrdinalIgnoreCase))
                {
                    EncodingType = "base64";
                    continue;
                }
                Parameters = Parameters.Length == 0 ? strParameter : Parameters + ";" + strParameter;
            }

            if (bKeepPayload)
            {
                string strPayload = strValue.Substring(iComma + 1).Trim();
                DataPayload = EncodingType == "base64" ? Uri.UnescapeDataString(strPayload).Replace(" ", string.Empty).Replace("\n", string.Empty).Replace("\r", string.Empty) : strPayload;
            }
            return true;
        }
    }
}
