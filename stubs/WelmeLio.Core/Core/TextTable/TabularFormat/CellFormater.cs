// Replacement of the maker's WelmeLio framework (not served): written from the project's callers.
using System.Text;
using WelmeLio.Core.Text.Extensions;
using WelmeLio.Core.TextTable.Shared;

namespace WelmeLio.Core.TextTable.TabularFormat
{
    /// <summary>
    /// Prepares a cell's text for delimited output: line breaks inside become the cell separator, and a FieldClose
    /// (or escape character) inside is escaped. Tells whether the cell must be surrounded by FieldOpen/FieldClose.
    /// </summary>
    public class CellFormater
    {
        private readonly char _charOpen;
        private readonly char _charClose;
        private readonly char _charSeparate;
        private readonly char _charEscape;
        private readonly string _strCellBreak;
        private readonly StringBuilder _sbOut = new StringBuilder();

        public CellFormater(DelimeterSet delimeterSet, LineBreak.Format cellSeparator)
        {
            DelimeterSet delimeters = delimeterSet ?? DelimeterSet.CreateCSV();
            _charOpen = delimeters.FieldOpen != '\0' ? delimeters.FieldOpen : delimeters.FieldClose;
            _charClose = delimeters.FieldClose != '\0' ? delimeters.FieldClose : delimeters.FieldOpen;
            _charSeparate = delimeters.FieldSeparate;
            _charEscape = delimeters.EscapeCharacter;
            _strCellBreak = cellSeparator.FormatToString();
        }

        /// <summary>The text to write for the cell; bRequiresQuote when it must be surrounded.</summary>
        public string ProcessString(string strContent, out bool bRequiresQuote)
        {
            bRequiresQuote = false;
            if (string.IsNullOrEmpty(strContent))
            {
                return strContent;
            }

            _sbOut.Clear();
            bool bSurroundable = _charClose != '\0';

            if (char.IsWhiteSpace(strContent[0]) || char.IsWhiteSpace(strContent[strContent.Length - 1]))
            {
                bRequiresQuote = true;
            }

            for (int i = 0; i < strContent.Length; i++)
            {
                char charTest = strContent[i];

                if (charTest == '\r' || charTest == '\n')
                {
                    if (charTest == '\r' && i + 1 < strContent.Length && strContent[i + 1] == '\n')
                    {
                        i++;
                    }

                    _sbOut.Append(_strCellBreak);
                    bRequiresQuote = true;
                    continue;
                }

                if (charTest == _charSeparate || charTest == _charOpen)
                {
                    bRequiresQuote = true;
                }

                if (bSurroundable && (charTest == _charClose || (charTest == _charEscape && _charEscape != '\0')))
                {
                    bRequiresQuote = true;
                    if (_charEscape != '\0')
                    {
                        _sbOut.Append(_charEscape);
                    }
                }

                _sbOut.Append(charTest);
            }

            bRequiresQuote &= bSurroundable;
            return _sbOut.ToString();
        }
    }
}
