// Replacement of the maker's WelmeLio framework (not served): written from the project's callers.
using WelmeLio.Core.TextTable.Shared;
using WelmeLio.Core.TextTable.TableReader.TabularParser.Interface;

namespace WelmeLio.Core.TextTable.TableReader.TabularParser.Helper
{
    /// <summary>Creates the cell parser for a set of delimiters.</summary>
    public static class CellParserFactory
    {
        /// <summary>A parser for text delimited by the set; a cell longer than iMaxCellLength is an error.</summary>
        public static ICellParser FromTokenSet(DelimeterSet delimeterSet, int iMaxCellLength)
        {
            return new CellParserDelimited(delimeterSet, iMaxCellLength);
        }
    }
}
