// Replacement of the maker's WelmeLio framework (not served): written from the project's callers.
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using WelmeLio.Core.Data.Persistance.CRM.Interface;

namespace WelmeLio.Core.Data.Persistance.CRM.Macro
{
    /// <summary>
    /// Runs SQL inside a scope. Parameters come from an anonymous object or an ExpandoObject/dictionary, matched to
    /// the statement's @names regardless of case; "IN @list" takes any list (see SqlBinder). Results are read
    /// completely before returning, so callers may go on using the scope while walking them.
    /// </summary>
    public static class DTOMacro
    {
        /// <summary>Runs a statement; the number of rows changed (summed over chunks of a long IN list).</summary>
        public static int Execute(this IScopeInstance scope, string sql, object param = null)
        {
            int count = 0;
            foreach (BoundStatement statement in SqlBinder.Bind(sql, param, allowChunks: true))
            {
                using (DbCommand command = CreateCommand(scope, statement))
                {
                    count += Math.Max(0, command.ExecuteNonQuery());
                }
            }
            return count;
        }

        /// <summary>The first column of the first row; default(T) for NULL or no row.</summary>
        public static T ExecuteScalar<T>(this IScopeInstance scope, string sql, object param = null)
        {
            BoundStatement statement = SqlBinder.Bind(sql, param, allowChunks: false).Single();
            using (DbCommand command = CreateCommand(scope, statement))
            {
                return (T)DbValue.FromDb(command.ExecuteScalar(), typeof(T));
            }
        }

        /// <summary>All rows as T (concatenated over chunks of a long IN list).</summary>
        public static List<T> FetchAll<T>(this IScopeInstance scope, string sql, object param = null)
        {
            var items = new List<T>();
            foreach (BoundStatement statement in SqlBinder.Bind(sql, param, allowChunks: true))
            {
                using (DbCommand command = CreateCommand(scope, statement))
                using (DbDataReader reader = command.ExecuteReader())
                {
                    Func<DbDataReader, T> map = null;
                    while (reader.Read())
                    {
                        map ??= RowMapper.For<T>(reader);
                        items.Add(map(reader));
                    }
                }
            }
            return items;
        }

        /// <summary>The first row as T, or default(T) when there is none.</summary>
        public static T FetchSingle<T>(this IScopeInstance scope, string sql, object param = null)
        {
            BoundStatement statement = SqlBinder.Bind(sql, param, allowChunks: false).Single();
            using (DbCommand command = CreateCommand(scope, statement))
            using (DbDataReader reader = command.ExecuteReader())
            {
                return reader.Read() ? RowMapper.For<T>(reader)(reader) : default;
            }
        }

        private static DbCommand CreateCommand(IScopeInstance scope, BoundStatement statement)
        {
            if (scope == null)
                throw new ArgumentNullException(nameof(scope));

            DbCommand command = scope.Connection.CreateCommand();
            command.CommandText = statement.Sql;
            foreach (KeyValuePair<string, object> parameter in statement.Parameters)
            {
                DbParameter dbParameter = command.CreateParameter();
                dbParameter.ParameterName = parameter.Key;
                dbParameter.Value = parameter.Value;
                command.Parameters.Add(dbParameter);
            }
            return command;
        }
    }
}
