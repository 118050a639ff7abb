// Replacement of the maker's WelmeLio framework (not served): written from the project's callers.
using System;
using System.Collections.Generic;
using System.Linq;
using WelmeLio.Core.Data.Model.Interfaces.Lifetime;
using WelmeLio.Core.Data.Persistance.CRM.Interface;
using WelmeLio.Core.Data.Persistance.CRM.Macro;
using WelmeLio.Core.Data.Persistance.Helper;
using WelmeLio.Core.Data.Schema.Model.Table;

namespace WelmeLio.Core.Data.Persistance.CRM.Helper
{
    /// <summary>The statements of one entity class's table, run on the connection given to each call.</summary>
    internal sealed class CRUDOperator<T> : ICRUDOperator<T>
    {
        private readonly Table _table;
        private readonly Field[] _fields;
        private readonly Field[] _keys;
        private readonly string _tableName;
        private readonly string _insertStatement;
        private readonly string _updateStatement;

        internal CRUDOperator()
        {
            _table = DTOParser.GetTableDefinition(typeof(T));
            _fields = _table.Fields.ToArray();
            _keys = _table.Keys.ToArray();
            _tableName = QueryFactory.Quote(_table.Name);

            SelectStatement = "SELECT " + string.Join(", ", _fields.Select(field => _tableName + "." + QueryFactory.Quote(field.Name) + " AS " + QueryFactory.Quote(field.Name))) +
                              "\nFROM " + _tableName + "\n";

            _insertStatement = "INSERT INTO " + _tableName + " (" + string.Join(", ", _fields.Select(field => QueryFactory.Quote(field.Name))) + ")" +
                               " VALUES (" + string.Join(", ", _fields.Select((field, i) => "@c" + i)) + ")";

            if (_keys.Length > 0)
            {
                _updateStatement = "UPDATE " + _tableName + " SET " + string.Join(", ", _fields.Select((field, i) => QueryFactory.Quote(field.Name) + " = @c" + i)) +
                                   " WHERE " + string.Join(" AND ", _keys.Select((key, i) => QueryFactory.Quote(key.Name) + " = @k" + i));
            }
        }

        public string SelectStatement { get; }

        public List<T> FetchAll(IScopeConnection connection)
        {
            using (IScopeInstance scope = connection.EnterUpdate())
            {
                return scope.FetchAll<T>(SelectStatement);
            }
        }

        public T FetchSingle(IScopeConnection connection, object keys)
        {
            using (IScopeInstance scope = connection.EnterUpdate())
            {
                return FetchByKeys(scope, keys);
            }
        }

        public List<T> FetchWhere(IScopeConnection connection, string sql, object param = null)
        {
            using (IScopeInstance scope = connection.EnterUpdate())
            {
                return scope.FetchAll<T>(sql, param);
            }
        }

        public void DeleteWhere(IScopeConnection connection, object keys)
        {
            var param = new Dictionary<string, object>();
            string where = KeyWhere(keys, param);

            using (IScopeInstance scope = connection.EnterUpdate())
            {
                scope.Execute("DELETE FROM " + _tableName + " WHERE " + where, param);
            }
        }

        public void Insert(IScopeConnection connection, T entity)
        {
            using (IScopeInstance scope = connection.EnterUpdate())
            {
                Stamp(entity, always: false);
                InsertRow(scope, entity);
            }
        }

        public void Insert(IScopeConnection connection, IEnumerable<T> entities)
        {
            using (IScopeInstance scope = connection.EnterUpdate())
            {
                foreach (T entity in entities)
                {
                    Stamp(entity, always: false);
                    InsertRow(scope, entity);
                }
            }
        }

        public T FetchUpdate(IScopeConnection connection, object keys, Func<T> create, Action<T> update, bool trackChanges = true)
        {
            return FetchUpdate(connection, scope => FetchByKeys(scope, keys), create, null, update, trackChanges);
        }

        public T FetchUpdate(IScopeConnection connection, object keys, Func<T> create, Func<T, bool> needsUpdate, Action<T> update, bool trackChanges = true)
        {
            return FetchUpdate(connection, scope => FetchByKeys(scope, keys), create, needsUpdate, update, trackChanges);
        }

        public T FetchUpdate(IScopeConnection connection, object keys, Action<T> update, bool trackChanges = true)
        {
            return FetchUpdate(connection, scope => FetchByKeys(scope, keys), null, null, update, trackChanges);
        }

        public T FetchUpdate(IScopeConnection connection, string where, object param, Func<T> create, Action<T> update, bool trackChanges = true)
        {
            return FetchUpdate(connection, scope => scope.FetchSingle<T>(SelectStatement + "WHERE " + where, param), create, null, update, trackChanges);
        }

        private T FetchUpdate(IScopeConnection connection, Func<IScopeInstance, T> fetch, Func<T> create, Func<T, bool> needsUpdate, Action<T> update, bool trackChanges)
        {
            using (IScopeInstance scope = connection.EnterUpdate())
            {
                T entity = fetch(scope);

                if (entity == null)
                {
                    if (create == null)
                        return default;

                    entity = create();
                    update?.Invoke(entity);
                    if (trackChanges)
                        Stamp(entity, always: true);
                    InsertRow(scope, entity);
                    return entity;
                }

                if (needsUpdate != null && !needsUpdate(entity))
                    return entity;

                // the row is written back where its keys were before the update
                object[] keyValues = _keys.Select(key => key.Property.GetValue(entity)).ToArray();

                update?.Invoke(entity);
                if (trackChanges)
                    Stamp(entity, always: true);
                UpdateRow(scope, entity, keyValues);
                return entity;
            }
        }

        private T FetchByKeys(IScopeInstance scope, object keys)
        {
            var param = new Dictionary<string, object>();
            string where = KeyWhere(keys, param);
            return scope.FetchSingle<T>(SelectStatement + "WHERE " + where, param);
        }

        private void InsertRow(IScopeInstance scope, T entity)
        {
            var param = new Dictionary<string, object>();
            for (int i = 0; i < _fields.Length; i++)
            {
                param["c" + i] = _fields[i].Property.GetValue(entity);
            }
            scope.Execute(_insertStatement, param);
        }

        private void UpdateRow(IScopeInstance scope, T entity, object[] keyValues)
        {
            if (_updateStatement == null)
                throw new InvalidOperationException("Table " + _table.Name + " has no [Key] columns to update a row by.");

            var param = new Dictionary<string, object>();
            for (int i = 0; i < _fields.Length; i++)
            {
                param["c" + i] = _fields[i].Property.GetValue(entity);
            }
            for (int i = 0; i < keyValues.Length; i++)
            {
                param["k" + i] = keyValues[i];
            }
            scope.Execute(_updateStatement, param);
        }

        /// <summary>
        /// "[Table].[Column] = @w0 AND ...": by property name when every name is a column, else the [Key] columns in
        /// order (callers write new { SiteID = id } for Site.ID and new { pageID, siteID } for Page's ID, SiteID).
        /// </summary>
        private string KeyWhere(object keys, Dictionary<string, object> param)
        {
            List<KeyValuePair<string, object>> values = SqlBinder.GetOrderedValues(keys);
            if (values.Count == 0)
                throw new ArgumentException("No key values given for table " + _table.Name + ".", nameof(keys));

            Field[] columns;
            if (values.All(value => _table.Fields.Contains(value.Key)))
            {
                columns = values.Select(value => _table.Fields[value.Key]).ToArray();
            }
            else
            {
                if (values.Count > _keys.Length)
                    throw new ArgumentException("Table " + _table.Name + " has " + _keys.Length + " [Key] columns, " + values.Count + " values were given.", nameof(keys));

                columns = _keys.Take(values.Count).ToArray();
            }

            var conditions = new List<string>();
            for (int i = 0; i < columns.Length; i++)
            {
                string column = _tableName + "." + QueryFactory.Quote(columns[i].Name);
                if (values[i].Value == null)
                {
                    conditions.Add(column + " IS NULL");
                }
                else
                {
                    conditions.Add(column + " = @w" + i);
                    param["w" + i] = values[i].Value;
                }
            }
            return string.Join(" AND ", conditions);
        }

        /// <summary>Tracked rows: a missing DateCreated becomes now; DateModified becomes now (always, or when missing).</summary>
        private static void Stamp(T entity, bool always)
        {
            if (entity is ITrackItem item)
            {
                DateTime now = DateTime.Now;
                if (item.DateCreated == default)
                    item.DateCreated = now;
                if (always || !item.DateModified.HasValue)
                    item.DateModified = now;
            }
        }
    }
}
