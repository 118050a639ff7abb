// Replacement of the maker's WelmeLio framework (not served): written from the project's callers.
using System.Collections.Generic;
using System.IO;
using WelmeLio.Core.Text.Extensions;
using WelmeLio.Core.Text.Helper;
using WelmeLio.Core.TextTable.Model.Entry;
using WelmeLio.Core.TextTable.TableReader.TabularParser.Interface;

namespace WelmeLio.Core.TextTable.TableReader.TabularParser.Direct
{
    /// <summary>Reads each line of the text as a record of one cell; an empty line is a record of no cells.</summary>
    public class CellParserLine : ICellParser
    {
        private readonly LineBreakCounter _recordBreaks = new LineBreakCounter();
        private readonly System.Text.StringBuilder _sbLine = new System.Text.StringBuilder();

        public bool ReadRecord(TextReader reader, List<string> cells)
        {
            cells.Clear();

            if (reader.Peek() < 0)
            {
                return false;
            }

            _sbLine.Clear();
            int iRead;
            while ((iRead = reader.Read()) >= 0)
            {
                if (CharHelper.IsLineBreak((char)iRead))
                {
                    _recordBreaks.ReadBreak(reader, (char)iRead);
                    break;
                }

                _sbLine.Append((char)iRead);
            }

            if (_sbLine.Length > 0)
            {
                cells.Add(_sbLine.ToString());
            }

            return true;
        }

        public LineBreak.Format EstimateRecordBreak() => _recordBreaks.Estimate();

        public LineBreak.Format EstimateCellBreak() => LineBreak.Format.Native;
    }
}
