// Replacement of the maker's WelmeLio framework (not served): written from the project's callers.
using WelmeLio.Core.Data.Persistance.Database;
using WelmeLio.Core.Data.Schema.Interfaces;

namespace WelmeLio.Core.Data.Persistance.AdoDotNet.Contract
{
    /// <summary>What is particular to one kind of database: its column types and its value formats.</summary>
    public interface IDataFactory
    {
        ITypeConverter TypeConverter { get; }

        IFormatterValue FormatterValue { get; }
    }
}
