// Replacement of the maker's WelmeLio framework (not served): written from the project's callers.
namespace WelmeLio.Core.TextTable.Storage.Shared.Interface
{
    /// <summary>A column of a table: its name and its position.</summary>
    public interface IColumnEx
    {
        string Name { get; }

        int Ordinal { get; }
    }
}
