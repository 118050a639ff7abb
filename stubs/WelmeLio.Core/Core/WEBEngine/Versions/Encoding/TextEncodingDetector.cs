// Replacement of the maker's WelmeLio framework (not served): written from the project's callers.
using System;
using System.Text.RegularExpressions;
using UtfUnknown;
using WelmeLio.Core.WEBEngine.Versions.Encoding.Interface;

namespace WelmeLio.Core.WEBEngine.Versions.Encoding
{
    /// <summary>
    /// Picks a text encoding in the order a browser does: byte order mark, the server's charset,
    /// a charset declared in the document (meta tag or XML declaration), then statistical detection; UTF-8 otherwise.
    /// </summary>
    public class TextEncodingDetector : ITextEncodingDetector
    {
        private const int SniffLength = 4096;

        private static readonly Regex RegexDeclared = new Regex(
            "(?:<meta[^>]+charset\\s*=\\s*[\"']?\\s*|<\\?xml[^>]+encoding\\s*=\\s*[\"'])([A-Za-z0-9_.:\\-]+)",
            RegexOptions.IgnoreCase | RegexOptions.CultureInvariant | RegexOptions.Compiled);

        static TextEncodingDetector()
        {
            System.Text.Encoding.RegisterProvider(System.Text.CodePagesEncodingProvider.Instance);
        }

        public System.Text.Encoding Detect(byte[] abContent, int iCount, string strDeclaredCharset, out int iPreambleLength)
        {
            iPreambleLength = 0;
            iCount = Math.Min(iCount, abContent?.Length ?? 0);

            // ==================== Byte order mark ==================== //
            if (iCount >= 3 && abContent[0] == 0xEF && abContent[1] == 0xBB && abContent[2] == 0xBF)
            {
                iPreambleLength = 3;
                return new System.Text.UTF8Encoding(false);
            }

            if (iCount >= 2 && abContent[0] == 0xFF && abContent[1] == 0xFE)
            {
                iPreambleLength = 2;
                return System.Text.Encoding.Unicode;
            }

            if (iCount >= 2 && abContent[0] == 0xFE && abContent[1] == 0xFF)
            {
                iPreambleLength = 2;
                return System.Text.Encoding.BigEndianUnicode;
            }

            // ==================== Declared by the server ==================== //
            System.Text.Encoding encoding = FromName(strDeclaredCharset);
            if (encoding != null)
            {
                return encoding;
            }

            if (iCount == 0)
            {
                return new System.Text.UTF8Encoding(false);
            }

            // ==================== Declared in the document ==================== //
            string strHead = System.Text.Encoding.ASCII.GetString(abContent, 0, Math.Min(iCount, SniffLength));
            Match match = RegexDeclared.Match(strHead);
            if (match.Success)
            {
                encoding = FromName(match.Groups[1].Value);
                if (encoding != null)
                {
                    return encoding;
                }
            }

            // ==================== Detected ==================== //
            if (IsValidUTF8(abContent, iCount))
            {
                return new System.Text.UTF8Encoding(false);
            }

            DetectionResult detection = CharsetDetector.DetectFromBytes(abContent, 0, iCount);
            if (detection?.Detected?.Encoding != null && detection.Detected.Confidence >= 0.5f)
            {
                return detection.Detected.Encoding;
            }

            // The browsers' fallback for Western pages.
            return System.Text.Encoding.GetEncoding(1252);
        }

        private static bool IsValidUTF8(byte[] abContent, int iCount)
        {
            // A multi-byte sequence may be cut at the end of a truncated read: ignore up to three trailing bytes.
            int iCheck = iCount;
            for (int ii = 1; ii <= 3 && iCount - ii >= 0; ii++)
            {
                byte b = abContent[iCount - ii];
                if ((b & 0xC0) == 0xC0)
                {
                    iCheck = iCount - ii;
                    break;
                }

                if ((b & 0x80) == 0)
                {
                    break;
                }
            }

            return System.Text.Unicode.Utf8.IsValid(new ReadOnlySpan<byte>(abContent, 0, iCheck));
        }

        /// <summary>The encoding for a charset name, or null when the name is empty or unknown.</summary>
        public static System.Text.Encoding FromName(string strCharset)
        {
            if (string.IsNullOrWhiteSpace(strCharset))
            {
                return null;
            }

            string strName = strCharset.Trim().Trim('"', '\'');
            try
            {
                // Pages labelled latin-1 are windows-1252 in practice (as browsers read them).
                if (strName.Equals("iso-8859-1", StringComparison.OrdinalIgnoreCase) ||
                    strName.Equals("latin1", StringComparison.OrdinalIgnoreCase) ||
                    strName.Equals("us-ascii", StringComparison.OrdinalIgnoreCase))
                {
                    return System.Text.Encoding.GetEncoding(1252);
                }

                System.Text.Encoding encoding = System.Text.Encoding.GetEncoding(strName);
                return encoding.CodePage == 65001 ? new System.Text.UTF8Encoding(false) : encoding;
            }
            catch (ArgumentException)
            {
                return null;
            }
        }
    }
}
