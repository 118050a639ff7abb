// Replacement of the maker's WelmeLio framework (not served): written from the project's callers.
using System.Collections.Generic;
using WelmeLio.Core.TextTable.Storage.Shared.Interface;

namespace WelmeLio.Core.TextTable.Storage.TextStoreEditable
{
    /// <summary>The text cells of one row, by column; a cell never set reads as null.</summary>
    public class Row
    {
        private readonly List<string> _listCells;

        public Row(int iCapacity)
        {
            _listCells = new List<string>(iCapacity);
        }

        /// <summary>The row's number in its table, counting from 1.</summary>
        public int ID { get; internal set; }

        public string this[IColumnEx column]
        {
            get => column.Ordinal >= 0 && column.Ordinal < _listCells.Count ? _listCells[column.Ordinal] : null;
            set
            {
                while (_listCells.Count <= column.Ordinal)
                {
                    _listCells.Add(null);
                }

                _listCells[column.Ordinal] = value;
            }
        }
    }
}
