// Replacement of the maker's WelmeLio framework (not served): written from the project's callers.
using System.Collections.Generic;

namespace WelmeLio.Core.TextTable.Storage.TextStoreEditable.Interfaces
{
    /// <summary>The columns of a table, by position.</summary>
    public interface IColumnCollection : IReadOnlyList<Column>
    {
    }
}
