// Replacement of the maker's WelmeLio framework (not served): written from the project's callers.
using System;
using System.Collections.Generic;

namespace WelmeLio.Core.Data.Persistance.CRM.Interface
{
    /// <summary>
    /// Reads and writes the rows of one entity class's table on any connection given to each call.
    /// Key objects (new { ID = ... }) match columns by property name when every name is a column,
    /// otherwise the [Key] columns in order.
    /// </summary>
    public interface ICRUDOperator<T>
    {
        /// <summary>"SELECT [Table].[Column] AS [Column], ... FROM [Table] " (no WHERE; ends in whitespace).</summary>
        string SelectStatement { get; }

        List<T> FetchAll(IScopeConnection connection);

        T FetchSingle(IScopeConnection connection, object keys);

        /// <summary>Runs a full SELECT (usually SelectStatement with a WHERE appended).</summary>
        List<T> FetchWhere(IScopeConnection connection, string sql, object param = null);

        void DeleteWhere(IScopeConnection connection, object keys);

        void Insert(IScopeConnection connection, T entity);

        void Insert(IScopeConnection connection, IEnumerable<T> entities);

        /// <summary>
        /// Fetches the row by keys; when missing creates it (create, then update) and inserts it, else updates it and
        /// writes it back by its [Key] columns. trackChanges stamps DateModified (and a missing DateCreated) of tracked rows.
        /// </summary>
        T FetchUpdate(IScopeConnection connection, object keys, Func<T> create, Action<T> update, bool trackChanges = true);

        /// <summary>As FetchUpdate, but an existing row is only updated when needsUpdate says so.</summary>
        T FetchUpdate(IScopeConnection connection, object keys, Func<T> create, Func<T, bool> needsUpdate, Action<T> update, bool trackChanges = true);

        /// <summary>Updates the row found by keys; returns null (and creates nothing) when it is missing.</summary>
        T FetchUpdate(IScopeConnection connection, object keys, Action<T> update, bool trackChanges = true);

        /// <summary>As FetchUpdate, finding the row with a WHERE clause and its parameters.</summary>
        T FetchUpdate(IScopeConnection connection, string where, object param, Func<T> create, Action<T> update, bool trackChanges = true);
    }
}
