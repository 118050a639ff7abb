// Replacement of the maker's WelmeLio framework (not served): written from the project's callers.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using WelmeLio.Core.Data.Persistance;
using WelmeLio.Core.Data.Persistance.AdoDotNet.Contract;
using WelmeLio.Core.Data.Persistance.CRM.Macro;
using WelmeLio.Core.Data.Schema.Model.Table;
using Index = WelmeLio.Core.Data.Schema.Model.Index;

namespace WelmeLio.Core.Data.FactorySqLite.Helper
{
    /// <summary>
    /// SQLite DDL for table definitions. Key columns form the PRIMARY KEY; nullable value types and optional
    /// strings are NULL columns; every NOT NULL column gets a DEFAULT ([DefaultValue], else 0, '', X'', the empty
    /// Guid or the local time) so rows copied from an older layout always fit.
    /// </summary>
    public class TableToSql
    {
        private readonly IDataFactory _factory;

        public TableToSql(IDataFactory factory)
        {
            _factory = factory ?? throw new ArgumentNullException(nameof(factory));
        }

        /// <summary>A SELECT giving the table's name when it exists, else no row.</summary>
        public string TableExistsStatement(string tableName)
        {
            return "SELECT name FROM sqlite_master WHERE type = 'table' AND name = " + Text(tableName) + " COLLATE NOCASE";
        }

        /// <summary>Renames the table (dropping a table left under the new name by an earlier, broken migration).</summary>
        public string RenameTableStatement(Table table, string newName)
        {
            return "DROP TABLE IF EXISTS " + QueryFactory.Quote(newName) + ";\n" +
                   "ALTER TABLE " + QueryFactory.Quote(table.Name) + " RENAME TO " + QueryFactory.Quote(newName) + ";";
        }

        public string CreateTableStatement(Table table)
        {
            var lines = new List<string>();
            foreach (Field field in table.Fields)
            {
                string line = "    " + QueryFactory.Quote(field.Name) + " " + SqlType(field);
                if (!field.IsNullable)
                    line += " NOT NULL";

                string defaultValue = DefaultExpression(field);
                if (defaultValue != null)
                    line += " DEFAULT " + defaultValue;

                lines.Add(line);
            }

            Field[] keys = table.Keys.ToArray();
            if (keys.Length > 0)
                lines.Add("    PRIMARY KEY (" + string.Join(", ", keys.Select(key => QueryFactory.Quote(key.Name))) + ")");

            return "CREATE TABLE " + QueryFactory.Quote(table.Name) + " (\n" + string.Join(",\n", lines) + "\n)";
        }

        /// <summary>Copies the columns both tables have from tableFromName into the table; NULLs in NOT NULL columns take the default.</summary>
        public string MakeInsertIntoStatement(Table table, Table tableFrom, string tableFromName)
        {
            Field[] common = table.Fields.Where(field => tableFrom.Fields.Contains(field.Name)).ToArray();
            if (common.Length == 0)
                return "SELECT 0";

            IEnumerable<string> values = common.Select(field =>
            {
                string column = QueryFactory.Quote(field.Name);
                string defaultValue = field.IsNullable ? null : DefaultExpression(field);
                return defaultValue == null ? column : "IFNULL(" + column + ", " + defaultValue + ")";
            });

            return "INSERT OR IGNORE INTO " + QueryFactory.Quote(table.Name) +
                   " (" + string.Join(", ", common.Select(field => QueryFactory.Quote(field.Name))) + ")\n" +
                   "SELECT " + string.Join(", ", values) + " FROM " + QueryFactory.Quote(tableFromName);
        }

        public string DeleteTableStatement(string tableName)
        {
            return "DROP TABLE IF EXISTS " + QueryFactory.Quote(tableName);
        }

        public string CreateTableIndexStatement(Index index)
        {
            return "CREATE INDEX IF NOT EXISTS " + QueryFactory.Quote(index.Name) + " ON " + QueryFactory.Quote(index.TableName) +
                   " (" + string.Join(", ", index.Fields.Select(QueryFactory.Quote)) + ")";
        }

        private string SqlType(Field field)
        {
            return field.SqlType ?? _factory.TypeConverter.ToSqlType(field.DataType, field.MaxLength, field.IsText);
        }

        private static string DefaultExpression(Field field)
        {
            if (field.DefaultValue != null)
                return Literal(field.DefaultValue);

            if (field.IsNullable)
                return null;

            Type type = field.DataType;
            if (type == typeof(string))
                return "''";
            if (type == typeof(byte[]))
                return "X''";
            if (type == typeof(Guid))
                return Literal(Guid.Empty);
            if (type == typeof(DateTime) || type == typeof(DateTimeOffset))
                return "(datetime('now', 'localtime'))";
            return "0";
        }

        private static string Literal(object value)
        {
            switch (DbValue.ToDb(value))
            {
                case string text:
                    return Text(text);
                case byte[] bytes:
                    return "X'" + Convert.ToHexString(bytes) + "'";
                case IFormattable number:
                    return number.ToString(null, CultureInfo.InvariantCulture);
                default:
                    return Text(value.ToString());
            }
        }

        private static string Text(string text)
        {
            return "'" + text.Replace("'", "''") + "'";
        }
    }
}
