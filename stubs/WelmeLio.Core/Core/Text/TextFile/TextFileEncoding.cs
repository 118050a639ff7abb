// Replacement of the maker's WelmeLio framework (not served): written from the project's callers, on UTF.Unknown.
using System;
using System.IO;
using System.Text;
using UtfUnknown;

namespace WelmeLio.Core.Text.TextFile
{
    /// <summary>The encodings a text file may be read or written in, and their detection from the file's bytes.</summary>
    public static class TextFileEncoding
    {
        /// <summary>Bytes read to detect an encoding that has no byte order mark.</summary>
        private const int DETECT_SAMPLE_SIZE = 64 * 1024;

        public enum EncodingSupported
        {
            Unknown = 0,
            Unsupported,
            ASCII,
            Ansi,
            UTF7,
            UTF8,
            UTF16LE,
            UTF16BE,
            UTF32LE,
            UTF32BE
        }

        static TextFileEncoding()
        {
            // Code pages (windows-1252 and the like) are not part of .NET Core without this provider.
            Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
        }

        /// <summary>The encoding to read or write; bPreamble writes (and expects) a byte order mark where one exists.</summary>
        public static Encoding CreateEncoding(EncodingSupported encodingSupported, bool bPreamble)
        {
            switch (encodingSupported)
            {
                case EncodingSupported.ASCII:
                    return Encoding.ASCII;
                case EncodingSupported.Ansi:
                    return AnsiEncoding();
#pragma warning disable SYSLIB0001
                case EncodingSupported.UTF7:
                    return Encoding.UTF7;
#pragma warning restore SYSLIB0001
                case EncodingSupported.UTF16LE:
                    return new UnicodeEncoding(false, bPreamble);
                case EncodingSupported.UTF16BE:
                    return new UnicodeEncoding(true, bPreamble);
                case EncodingSupported.UTF32LE:
                    return new UTF32Encoding(false, bPreamble);
                case EncodingSupported.UTF32BE:
                    return new UTF32Encoding(true, bPreamble);
                default:
                    return new UTF8Encoding(bPreamble);
            }
        }

        /// <summary>The supported encoding an Encoding object stands for (Unknown for null, Unsupported for any other).</summary>
        public static EncodingSupported DecodeEncoding(Encoding encoding)
        {
            if (encoding == null)
            {
                return EncodingSupported.Unknown;
            }

            switch (encoding.CodePage)
            {
                case 20127:
                    return EncodingSupported.ASCII;
                case 65000:
                    return EncodingSupported.UTF7;
                case 65001:
                    return EncodingSupported.UTF8;
                case 1200:
                    return EncodingSupported.UTF16LE;
                case 1201:
                    return EncodingSupported.UTF16BE;
                case 12000:
                    return EncodingSupported.UTF32LE;
                case 12001:
                    return EncodingSupported.UTF32BE;
            }

            // Latin-1 and windows-1252 agree on all printable characters but 0x80-0x9F: both read as the ANSI code page
            // when that is Western; any other single-byte code page is only Ansi when it is the system's.
            int iAnsiCodePage = AnsiEncoding().CodePage;
            if (encoding.CodePage == iAnsiCodePage || (iAnsiCodePage == 1252 && encoding.CodePage == 28591))
            {
                return EncodingSupported.Ansi;
            }

            return EncodingSupported.Unsupported;
        }

        /// <summary>
        /// Detects the encoding of the text at the stream's current position: a byte order mark decides; otherwise a
        /// sample is analysed (UTF.Unknown); pure ASCII gives encodingDefault. startPosition is the length of the byte
        /// order mark to skip; strPreamble is a textual preamble before the data (none is recognised: empty). The
        /// stream is left after the bytes read: the caller rolls it back.
        /// </summary>
        public static EncodingSupported DetectFileEncoding(Stream stream, EncodingSupported encodingDefault, out int startPosition, out string strPreamble)
        {
            strPreamble = string.Empty;
            startPosition = 0;

            byte[] abSample = new byte[DETECT_SAMPLE_SIZE];
            int iRead = 0;
            int iCount;
            while (iRead < abSample.Length && (iCount = stream.Read(abSample, iRead, abSample.Length - iRead)) > 0)
            {
                iRead += iCount;
            }

            if (iRead == 0)
            {
                return encodingDefault;
            }

            EncodingSupported encodingBOM = DetectByteOrderMark(abSample, iRead, out startPosition);
            if (encodingBOM != EncodingSupported.Unknown)
            {
                return encodingBOM;
            }

            bool bASCII = true;
            for (int i = 0; i < iRead && bASCII; i++)
            {
                bASCII = abSample[i] < 0x80;
            }

            if (bASCII && Array.IndexOf(abSample, (byte)0, 0, iRead) < 0)
            {
                return encodingDefault;
            }

            DetectionDetail detected = CharsetDetector.DetectFromBytes(abSample, 0, iRead).Detected;
            if (detected?.Encoding == null)
            {
                return EncodingSupported.Unknown;
            }

            return DecodeEncoding(detected.Encoding);
        }

        /// <summary>The encoding a byte order mark at the start of the bytes names, and the mark's length.</summary>
        private static EncodingSupported DetectByteOrderMark(byte[] abData, int iLength, out int iMarkLength)
        {
            iMarkLength = 0;

            if (iLength >= 4 && abData[0] == 0xFF && abData[1] == 0xFE && abData[2] == 0x00 && abData[3] == 0x00)
            {
                iMarkLength = 4;
                return EncodingSupported.UTF32LE;
            }

            if (iLength >= 4 && abData[0] == 0x00 && abData[1] == 0x00 && abData[2] == 0xFE && abData[3] == 0xFF)
            {
                iMarkLength = 4;
                return EncodingSupported.UTF32BE;
            }

            if (iLength >= 3 && abData[0] == 0xEF && abData[1] == 0xBB && abData[2] == 0xBF)
            {
                iMarkLength = 3;
                return EncodingSupported.UTF8;
            }

            if (iLength >= 2 && abData[0] == 0xFF && abData[1] == 0xFE)
            {
                iMarkLength = 2;
                return EncodingSupported.UTF16LE;
            }

            if (iLength >= 2 && abData[0] == 0xFE && abData[1] == 0xFF)
            {
                iMarkLength = 2;
                return EncodingSupported.UTF16BE;
            }

            if (iLength >= 3 && abData[0] == 0x2B && abData[1] == 0x2F && abData[2] == 0x76)
            {
                iMarkLength = 3;
                return EncodingSupported.UTF7;
            }

            return EncodingSupported.Unknown;
        }

        private static Encoding AnsiEncoding()
        {
            try
            {
                return Encoding.GetEncoding(System.Globalization.CultureInfo.CurrentCulture.TextInfo.ANSICodePage);
            }
            catch (Exception)
            {
                return Encoding.Latin1;
            }
        }
    }
}
