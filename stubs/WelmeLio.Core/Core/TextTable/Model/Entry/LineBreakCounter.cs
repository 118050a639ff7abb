// Replacement of the maker's WelmeLio framework (not served): written from the project's callers.
using System.IO;
using WelmeLio.Core.Text.Extensions;
using WelmeLio.Core.Text.Helper;

namespace WelmeLio.Core.TextTable.Model.Entry
{
    /// <summary>Counts the kinds of line break met, to tell which one a text uses.</summary>
    internal class LineBreakCounter
    {
        private int _iCountCRLF;
        private int _iCountLF;
        private int _iCountCR;

        /// <summary>
        /// Reads the line break that starts with charBreak (already read: '\r' or '\n'), taking a following '\n'
        /// after '\r', counts it, and returns its text.
        /// </summary>
        public string ReadBreak(TextReader reader, char charBreak)
        {
            string strBreak = CharHelper.ReadLineBreak(reader, charBreak);
            switch (strBreak)
            {
                case "\r\n":
                    _iCountCRLF++;
                    break;
                case "\r":
                    _iCountCR++;
                    break;
                default:
                    _iCountLF++;
                    break;
            }

            return strBreak;
        }

        public LineBreak.Format Estimate()
        {
            if (_iCountCRLF == 0 && _iCountLF == 0 && _iCountCR == 0)
            {
                return LineBreak.Format.Native;
            }

            if (_iCountCRLF >= _iCountLF && _iCountCRLF >= _iCountCR)
            {
                return LineBreak.Format.CarriageReturnLinefeed;
            }

            return _iCountLF >= _iCountCR ? LineBreak.Format.Linefeed : LineBreak.Format.CarriageReturn;
        }
    }
}
