// Replacement of the maker's WelmeLio framework (not served): written from the project's callers.
using System;

namespace WelmeLio.Core.Text.Extensions
{
    /// <summary>Line separators a text file may use.</summary>
    public static class LineBreak
    {
        /// <summary>A line separator; Native is the one of the running system.</summary>
        public enum Format
        {
            Native = 0,
            CarriageReturnLinefeed = 1,
            Linefeed = 2,
            CarriageReturn = 3,
            Win32 = CarriageReturnLinefeed,
            Unix = Linefeed,
            Mac = CarriageReturn
        }

        /// <summary>The characters of the separator ("\r\n", "\n", "\r"; Native gives Environment.NewLine).</summary>
        public static string FormatToString(this Format format)
        {
            switch (format)
            {
                case Format.CarriageReturnLinefeed:
                    return "\r\n";
                case Format.Linefeed:
                    return "\n";
                case Format.CarriageReturn:
                    return "\r";
                default:
                    return Environment.NewLine;
            }
        }
    }
}
