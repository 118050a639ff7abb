// Replacement of the maker's WelmeLio framework (not served): written from the project's callers.
using System;
using System.Collections.Generic;
using System.IO;
using WelmeLio.Core.Text.Extensions;
using WelmeLio.Core.TextTable.Storage.TextStoreEditable;
using WelmeLio.Core.TextTable.TableReader.TabularParser.Interface;

namespace WelmeLio.Core.TextTable.TableReader.TabularParser
{
    /// <summary>
    /// Reads records of text cells, one at a time, through a cell parser. Lines to skip are passed over first;
    /// then, with a header, the first record names the columns; without, columns "Column 1".."Column N" are named
    /// after the first record's cell count. The reader is not disposed with this object.
    /// </summary>
    public class TextDataReader : IDisposable
    {
        private readonly TextReader _reader;
        private readonly ICellParser _cellParser;
        private List<string> _listCurrent = new List<string>();
        private List<string> _listPending;
        private bool _bEnded;

        public TextDataReader(TextReader reader, ICellParser cellParser, bool bHasHeader)
            : this(reader, cellParser, bHasHeader, 0)
        {
        }

        public TextDataReader(TextReader reader, ICellParser cellParser, bool bHasHeader, int iLinesToSkip)
        {
            _reader = reader ?? throw new ArgumentNullException(nameof(reader));
            _cellParser = cellParser ?? throw new ArgumentNullException(nameof(cellParser));

            for (int i = 0; i < iLinesToSkip && _reader.ReadLine() != null; i++)
            {
            }

            Headers = new ColumnCollection();
            List<string> listFirst = new List<string>();
            if (!_cellParser.ReadRecord(_reader, listFirst))
            {
                _bEnded = true;
                return;
            }

            if (bHasHeader)
            {
                foreach (string strName in listFirst)
                {
                    Headers.Add(strName?.Trim());
                }
            }
            else
            {
                for (int i = 0; i < listFirst.Count; i++)
                {
                    Headers.Add(null);
                }

                _listPending = listFirst;
            }
        }

        /// <summary>The columns: named by the header record, or numbered.</summary>
        public ColumnCollection Headers { get; }

        /// <summary>The number of cells of the current record.</summary>
        public int FieldCount => _listCurrent.Count;

        /// <summary>The cell at the position in the current record (null beyond its cells).</summary>
        public string this[int iIndex] => iIndex >= 0 && iIndex < _listCurrent.Count ? _listCurrent[iIndex] : null;

        /// <summary>Moves to the next record; false at the end of the text.</summary>
        public bool Read()
        {
            if (_listPending != null)
            {
                _listCurrent = _listPending;
                _listPending = null;
                return true;
            }

            if (_bEnded)
            {
                _listCurrent.Clear();
                return false;
            }

            List<string> listNext = new List<string>();
            if (!_cellParser.ReadRecord(_reader, listNext))
            {
                _bEnded = true;
                _listCurrent.Clear();
                return false;
            }

            _listCurrent = listNext;
            return true;
        }

        /// <summary>A copy of the current record's cells.</summary>
        public List<string> GetValues()
        {
            return new List<string>(_listCurrent);
        }

        /// <summary>The line breaks met so far: between records, and inside cells.</summary>
        public void EstimateLineBreaks(out LineBreak.Format lineSeparator, out LineBreak.Format cellSeparator)
        {
            lineSeparator = _cellParser.EstimateRecordBreak();
            cellSeparator = _cellParser.EstimateCellBreak();
        }

        public void Dispose()
        {
            _listCurrent = new List<string>();
            _listPending = null;
            _bEnded = true;
        }
    }
}
