// Replacement of the maker's WelmeLio framework (not served): written from the project's callers.
using WelmeLio.Core.TextTable.Storage.Shared.Interface;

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

        public override string ToString() => Name;
    }
}
