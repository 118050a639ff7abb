// Replacement of the maker's WelmeLio framework (not served): written from the project's callers.
using System;
using System.IO;

namespace WelmeLio.Core.IO.Helper
{
    /// <summary>GZip detection and helpers.</summary>
    public static class CompressionHelper
    {
        private static readonly string[] s_compressedExtensions = { ".gz", ".gzip", ".z" };

        /// <summary>True when the next bytes of the stream are a gzip header (1F 8B 08). Reads up to 3 bytes.</summary>
        public static bool IsPossiblyGZippedStream(Stream stream)
        {
            byte[] abHeader = new byte[3];
            int iRead = 0;
            int iCount;
            while (iRead < abHeader.Length && (iCount = stream.Read(abHeader, iRead, abHeader.Length - iRead)) > 0)
            {
                iRead += iCount;
            }

            return iRead == 3 && abHeader[0] == 0x1F && abHeader[1] == 0x8B && abHeader[2] == 0x08;
        }

        /// <summary>The file name without a compression extension ("links.csv.gz" gives "links.csv").</summary>
        public static string RemoveCompressedExtension(string strFileName)
        {
            if (string.IsNullOrEmpty(strFileName))
            {
                return strFileName;
            }

            foreach (string strExtension in s_compressedExtensions)
            {
                if (strFileName.EndsWith(strExtension, StringComparison.OrdinalIgnoreCase))
                {
                    return strFileName.Substring(0, strFileName.Length - strExtension.Length);
                }
            }

            if (strFileName.EndsWith(".tgz", StringComparison.OrdinalIgnoreCase))
            {
                return strFileName.Substring(0, strFileName.Length - 4) + ".tar";
            }

            return strFileName;
        }
    }
}
