// Replacement of the maker's WelmeLio framework (not served): written from the project's callers.
using System.Collections.Generic;

namespace WelmeLio.Core.TextTable.Storage.TextStoreEditable
{
    /// <summary>Rows of text cells under a set of columns, held in memory.</summary>
    public class Table
    {
        private int _iLastRowID;

        public Table(ColumnCollection columns)
        {
            Columns = columns ?? new ColumnCollection();
            Rows = new List<Row>();
        }

        public ColumnCollection Columns { get; }

        public List<Row> Rows { get; }

        /// <summary>A new empty row for the table's columns (not yet added to Rows).</summary>
        public Row CreateRow()
        {
            return new Row(Columns.Count) { ID = ++_iLastRowID };
        }
    }
}
