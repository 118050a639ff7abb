// Replacement of the maker's WelmeLio framework (not served): written from the project's callers.
using System;

namespace WelmeLio.Core.Data.Schema.Interfaces
{
    /// <summary>Maps .NET property types to the column types of one database, and back.</summary>
    public interface ITypeConverter
    {
        /// <summary>The column type for a (non-nullable) .NET type; maxLength only matters for strings.</summary>
        string ToSqlType(Type type, int? maxLength, bool isText);

        /// <summary>The .NET type that best holds values of a declared column type.</summary>
        Type ToClrType(string sqlType);
    }
}
