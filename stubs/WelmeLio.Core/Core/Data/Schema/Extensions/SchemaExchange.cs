// Replacement of the maker's WelmeLio framework (not served): written from the project's callers.
using System;
using System.Collections.Generic;
using System.Data.Common;
using WelmeLio.Core.Data.Persistance;
using WelmeLio.Core.Data.Schema.Interfaces;
using WelmeLio.Core.Data.Schema.Model.Table;
using Index = WelmeLio.Core.Data.Schema.Model.Index;

namespace WelmeLio.Core.Data.Schema.Extensions
{
    /// <summary>Reads the definition of an existing table from a SQLite database.</summary>
    public static class SchemaExchange
    {
        /// <summary>The table's columns (PRAGMA table_info) and its own indexes (PRAGMA index_list); null when there is no such table.</summary>
        public static Table FromTable(DbConnection connection, string tableName, ITypeConverter typeConverter)
        {
            var columns = new List<(string Name, string Type, bool NotNull, int Key)>();
            foreach (object[] row in Query(connection, "SELECT name, type, \"notnull\", pk FROM pragma_table_info($name)", tableName))
            {
                columns.Add(((string)row[0], row[1] as string ?? string.Empty, Convert.ToInt64(row[2]) != 0, Convert.ToInt32(row[3])));
            }

            if (columns.Count == 0)
                return null;

            var table = new Table(tableName);
            foreach (var column in columns)
            {
                table.Fields.Add(new Field(column.Name, typeConverter.ToClrType(column.Type))
                {
                    SqlType = column.Type,
                    IsKey = column.Key > 0,
                    IsNullable = !column.NotNull && column.Key == 0
                });
            }

            foreach (object[] row in Query(connection, "SELECT name FROM pragma_index_list($name) WHERE origin = 'c' ORDER BY name", tableName))
            {
                var index = new Index((string)row[0], tableName);
                foreach (object[] indexColumn in Query(connection, "SELECT name FROM pragma_index_info($name) ORDER BY seqno", index.Name))
                {
                    index.Fields.Add(indexColumn[0] as string);
                }
                table.Indexes.Add(index);
            }

            return table;
        }

        private static List<object[]> Query(DbConnection connection, string sql, string name)
        {
            var rows = new List<object[]>();
            using (DbCommand command = connection.CreateCommand())
            {
                command.CommandText = sql;
                DbParameter parameter = command.CreateParameter();
                parameter.ParameterName = "$name";
                parameter.Value = name;
                command.Parameters.Add(parameter);

                using (DbDataReader reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        var values = new object[reader.FieldCount];
                        reader.GetValues(values);
                        rows.Add(values);
                    }
                }
            }
            return rows;
        }
    }
}
