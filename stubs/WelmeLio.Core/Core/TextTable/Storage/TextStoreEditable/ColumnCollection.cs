// Replacement of the maker's WelmeLio framework (not served): written from the project's callers.
using System.Collections;
using System.Collections.Generic;
using WelmeLio.Core.TextTable.Storage.TextStoreEditable.Interfaces;

namespace WelmeLio.Core.TextTable.Storage.TextStoreEditable
{
    /// <summary>The columns of a table, in order; each column knows its position.</summary>
    public class ColumnCollection : IColumnCollection
    {
        private readonly List<Column> _listColumns = new List<Column>();

        public int Count => _listColumns.Count;

        public Column this[int iIndex] => _listColumns[iIndex];

        /// <summary>Adds a column with the name (an empty name becomes "Column N") at the end.</summary>
        public Column Add(string strName)
        {
            int iOrdinal = _listColumns.Count;
            Column column = new Column(string.IsNullOrEmpty(strName) ? $"Column {iOrdinal + 1}" : strName, iOrdinal);
            _listColumns.Add(column);
            return column;
        }

        public void AddRange(IEnumerable<string> names)
        {
            foreach (string strName in names)
            {
                Add(strName);
            }
        }

        public IEnumerator<Column> GetEnumerator() => _listColumns.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
