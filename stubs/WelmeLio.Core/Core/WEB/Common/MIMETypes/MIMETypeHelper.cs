// Replacement of the maker's WelmeLio framework (not served): written from the project's callers.
using System;

namespace WelmeLio.Core.WEB.Common.MIMETypes
{
    /// <summary>Finds media types from file names and from the first bytes of a file.</summary>
    public static class MIMETypeHelper
    {
        private static readonly Lazy<MIMETypeFileMap> _defaultMap = new Lazy<MIMETypeFileMap>(MIMETypeFileMap.CreateDefault);

        /// <summary>The common types of the web (MIMETypeFileMap.CreateDefault), made once.</summary>
        public static MIMETypeFileMap DefaultMap => _defaultMap.Value;

        /// <summary>The media type of a file by its extension; application/octet-stream when the extension is unknown.</summary>
        public static MIMEType FromFileName(string strFileName)
        {
            return DefaultMap.FromFileName(strFileName) ?? new MIMEType("application", "octet-stream");
        }

        /// <summary>The archive or compression format a file header shows (zip, gzip, bzip2, 7-Zip, RAR), or null for any other content.</summary>
        public static MIMETypeDescriptor FromFileHeaderCompressedOnly(byte[] abHeader)
        {
            if (abHeader == null) return null;

            if (StartsWith(abHeader, 0x50, 0x4B, 0x03, 0x04) || StartsWith(abHeader, 0x50, 0x4B, 0x05, 0x06) || StartsWith(abHeader, 0x50, 0x4B, 0x07, 0x08))
                return Describe("application/zip", "ZIP archive", "zip");
            if (StartsWith(abHeader, 0x1F, 0x8B))
                return Describe("application/gzip", "GZip archive", "gz");
            if (StartsWith(abHeader, 0x42, 0x5A, 0x68))
                return Describe("application/x-bzip2", "BZip2 archive", "bz2");
            if (StartsWith(abHeader, 0x37, 0x7A, 0xBC, 0xAF, 0x27, 0x1C))
                return Describe("application/x-7z-compressed", "7-Zip archive", "7z");
            if (StartsWith(abHeader, 0x52, 0x61, 0x72, 0x21, 0x1A, 0x07))
                return Describe("application/vnd.rar", "RAR archive", "rar");

            return null;
        }

        private static MIMETypeDescriptor Describe(string strType, string strDescription, string strExtension)
        {
            return DefaultMap.FindType(MIMEType.Parse(strType)) ?? new MIMETypeDescriptor(MIMEType.Parse(strType), strDescription, strExtension);
        }

        private static bool StartsWith(byte[] abData, params byte[] abPrefix)
        {
            if (abData.Length < abPrefix.Length) return false;
            for (int ii = 0; ii < abPrefix.Length; ii++)
            {
                if (abData[ii] != abPrefix[ii]) return false;
            }
            return true;
        }
    }
}
