// Replacement of the maker's WelmeLio framework (not served): written from the project's callers.
using System;
using WelmeLio.Core.Data.Persistance.AdoDotNet.Contract;
using WelmeLio.Core.Data.Persistance.Database;
using WelmeLio.Core.Data.Schema;
using WelmeLio.Core.Data.Schema.Interfaces;

namespace WelmeLio.Core.Data.FactorySqLite
{
    /// <summary>Column types and value formats of SQLite.</summary>
    internal sealed class SQLiteFactory : IDataFactory
    {
        internal static readonly SQLiteFactory Instance = new SQLiteFactory();

        public ITypeConverter TypeConverter { get; } = new SQLiteTypeConverter();

        public IFormatterValue FormatterValue { get; } = new SQLiteFormatterValue();
    }

    /// <summary>
    /// Guid is GUID (stored as a 16-byte BLOB), DateTime is DATETIME (stored as sortable text), bool and enums are
    /// INTEGER, strings TEXT or VARCHAR(n) with a [MaxLength].
    /// </summary>
    internal sealed class SQLiteTypeConverter : ITypeConverter
    {
        public string ToSqlType(Type type, int? maxLength, bool isText)
        {
            if (type == typeof(string))
                return isText || !maxLength.HasValue ? "TEXT" : "VARCHAR(" + maxLength.Value + ")";
            if (type == typeof(byte[]))
                return "BLOB";
            if (type == typeof(Guid))
                return "GUID";
            if (type == typeof(DateTime) || type == typeof(DateTimeOffset))
                return "DATETIME";
            if (type == typeof(float) || type == typeof(double))
                return "REAL";
            if (type == typeof(decimal))
                return "NUMERIC";
            if (type.IsEnum || type == typeof(bool) || type == typeof(byte) || type == typeof(sbyte) || type == typeof(short) || type == typeof(ushort) ||
                type == typeof(int) || type == typeof(uint) || type == typeof(long) || type == typeof(ulong))
                return "INTEGER";

            throw new SchemaException("No SQLite column type for " + type.FullName + ".");
        }

        public Type ToClrType(string sqlType)
        {
            string type = (sqlType ?? string.Empty).ToUpperInvariant();

            if (type.Contains("GUID") || type.Contains("UNIQUEIDENTIFIER"))
                return typeof(Guid);
            if (type.Contains("DATE") || type.Contains("TIME"))
                return typeof(DateTime);
            if (type.Contains("BOOL"))
                return typeof(bool);
            // SQLite's affinity rules, in their order
            if (type.Contains("INT"))
                return typeof(long);
            if (type.Contains("CHAR") || type.Contains("CLOB") || type.Contains("TEXT"))
                return typeof(string);
            if (type.Length == 0 || type.Contains("BLOB"))
                return typeof(byte[]);
            if (type.Contains("REAL") || type.Contains("FLOA") || type.Contains("DOUB"))
                return typeof(double);
            return typeof(decimal);
        }
    }

    /// <summary>LIKE patterns without an ESCAPE clause: % and _ typed by the user stay wildcards (more rows, never fewer).</summary>
    internal sealed class SQLiteFormatterValue : IFormatterValue
    {
        public string ToQueryParameter(string text, bool contains)
        {
            text ??= string.Empty;
            return contains ? "%" + text + "%" : text + "%";
        }
    }
}
