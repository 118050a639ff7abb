// Replacement of the maker's WelmeLio framework (not served): written from the project's callers.
using WelmeLio.Core.TextTable.Storage.Shared.Interface;
using WelmeLio.Core.TextTable.Storage.TextStoreEditable.Constant;

namespace WelmeLio.Core.TextTable.Storage.TextStoreEditable
{
    /// <summary>A named column at a position of its collection.</summary>
    public class Column : IColumnEx
    {
        public Column(string strName, int iOrdinal)
        {
            Name = strName;
            Ordinal = iOrdinal;
        }

        public string Name { get; }

        public int Ordinal { get; }

        /// <summary>The column's number, counting from 1.</summary>
        public int ID => Ordinal + 1;

        public TextType ColumnType { get; set; }

        public override string ToString() => Name;
    }
}
