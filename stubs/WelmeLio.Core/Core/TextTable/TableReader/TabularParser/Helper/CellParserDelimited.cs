// Replacement of the maker's WelmeLio framework (not served): written from the project's callers.
using System.Collections.Generic;
using System.IO;
using System.Text;
using WelmeLio.Core.Text.Extensions;
using WelmeLio.Core.Text.Helper;
using WelmeLio.Core.TextTable.Model.Entry;
using WelmeLio.Core.TextTable.Shared;
using WelmeLio.Core.TextTable.TableReader.TabularParser.Interface;

namespace WelmeLio.Core.TextTable.TableReader.TabularParser.Helper
{
    /// <summary>
    /// Reads delimited text (CSV and the like): cells split at FieldSeparate, a cell surrounded by FieldOpen and
    /// FieldClose may hold separators and line breaks, and inside it EscapeCharacter makes the next character
    /// literal (when EscapeCharacter is FieldClose, a doubled FieldClose is one). Lines holding nothing are skipped.
    /// </summary>
    public class CellParserDelimited : ICellParser
    {
        private readonly char _charOpen;
        private readonly char _charClose;
        private readonly char _charSeparate;
        private readonly char _charEscape;
        private readonly int _iMaxCellLength;
        private readonly LineBreakCounter _recordBreaks = new LineBreakCounter();
        private readonly LineBreakCounter _cellBreaks = new LineBreakCounter();
        private readonly StringBuilder _sbCell = new StringBuilder();
        private long _lRecord;

        public CellParserDelimited(DelimeterSet delimeterSet, int iMaxCellLength)
        {
            DelimeterSet delimeters = delimeterSet ?? DelimeterSet.CreateCSV();
            _charOpen = delimeters.FieldOpen;
            _charClose = delimeters.FieldClose != '\0' ? delimeters.FieldClose : delimeters.FieldOpen;
            _charSeparate = delimeters.FieldSeparate;
            _charEscape = delimeters.EscapeCharacter;
            _iMaxCellLength = iMaxCellLength > 0 ? iMaxCellLength : int.MaxValue;
        }

        public bool ReadRecord(TextReader reader, List<string> cells)
        {
            cells.Clear();

            while (true)
            {
                int iPeek = reader.Peek();
                if (iPeek < 0)
                {
                    return false;
                }

                if (CharHelper.IsLineBreak((char)iPeek))
                {
                    _recordBreaks.ReadBreak(reader, (char)reader.Read());
                    continue;
                }

                break;
            }

            _lRecord++;

            while (true)
            {
                bool bEndRecord = ReadCell(reader, out string strCell);
                cells.Add(strCell);

                if (bEndRecord)
                {
                    return true;
                }
            }
        }

        public LineBreak.Format EstimateRecordBreak() => _recordBreaks.Estimate();

        public LineBreak.Format EstimateCellBreak() => _cellBreaks.Estimate();

        /// <summary>Reads one cell; true when the record ends after it (line break or end of text).</summary>
        private bool ReadCell(TextReader reader, out string strCell)
        {
            _sbCell.Clear();

            if (_charOpen != '\0' && reader.Peek() == _charOpen)
            {
                reader.Read();
                ReadSurrounded(reader);
            }

            while (true)
            {
                int iRead = reader.Read();
                if (iRead < 0)
                {
                    strCell = _sbCell.ToString();
                    return true;
                }

                char charRead = (char)iRead;
                if (charRead == _charSeparate && _charSeparate != '\0')
                {
                    strCell = _sbCell.ToString();
                    return false;
                }

                if (CharHelper.IsLineBreak(charRead))
                {
                    _recordBreaks.ReadBreak(reader, charRead);
                    strCell = _sbCell.ToString();
                    return true;
                }

                Append(charRead);
            }
        }

        /// <summary>Reads a surrounded cell's text up to (and past) its FieldClose.</summary>
        private void ReadSurrounded(TextReader reader)
        {
            while (true)
            {
                int iRead = reader.Read();
                if (iRead < 0)
                {
                    return;
                }

                char charRead = (char)iRead;

                if (charRead == _charClose)
                {
                    if (_charEscape == _charClose && reader.Peek() == _charClose)
                    {
                        reader.Read();
                        Append(_charClose);
                        continue;
                    }

                    return;
                }

                if (charRead == _charEscape && _charEscape != '\0')
                {
                    int iNext = reader.Read();
                    if (iNext >= 0)
                    {
                        Append((char)iNext);
                    }

                    continue;
                }

                if (CharHelper.IsLineBreak(charRead))
                {
                    _sbCell.Append(_cellBreaks.ReadBreak(reader, charRead));
                    CheckLength();
                    continue;
                }

                Append(charRead);
            }
        }

        private void Append(char charValue)
        {
            _sbCell.Append(charValue);
            CheckLength();
        }

        private void CheckLength()
        {
            if (_sbCell.Length > _iMaxCellLength)
            {
                throw new InvalidDataException($"Record {_lRecord}: a cell is longer than {_iMaxCellLength} characters (is a closing '{_charClose}' missing?).");
            }
        }
    }
}
