// Replacement of the maker's WelmeLio framework (not served): written from the project's callers.
using System;

namespace WelmeLio.Core.IO.Extentions
{
    public static class FileSizeExtensions
    {
        private static readonly string[] s_units = { "bytes", "KB", "MB", "GB", "TB" };

        /// <summary>A size in bytes for people to read: "512 bytes", "1.5 KB", "20 MB" (units of 1024).</summary>
        public static string SizeDescription(this long lSize)
        {
            double dSize = lSize;
            int iUnit = 0;
            while (Math.Abs(dSize) >= 1024 && iUnit < s_units.Length - 1)
            {
                dSize /= 1024;
                iUnit++;
            }

            return iUnit == 0 ? $"{lSize} bytes" : $"{dSize:0.#} {s_units[iUnit]}";
        }
    }
}
