// Replacement of the maker's WelmeLio framework (not served): written from the project's callers.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data.Common;
using System.Reflection;

namespace WelmeLio.Core.Data.Persistance.CRM.Macro
{
    /// <summary>
    /// Turns rows into objects: simple types take the first column; classes are made with their parameterless
    /// constructor (private too) and get each column whose name matches a property (regardless of case, then
    /// ignoring underscores), through its setter (private too).
    /// </summary>
    internal static class RowMapper
    {
        private static readonly ConcurrentDictionary<Type, Dictionary<string, PropertyInfo>> _properties =
            new ConcurrentDictionary<Type, Dictionary<string, PropertyInfo>>();

        internal static Func<DbDataReader, T> For<T>(DbDataReader reader)
        {
            Type type = typeof(T);

            if (IsScalar(type))
                return row => (T)Convert(row, 0, type);

            Dictionary<string, PropertyInfo> properties = _properties.GetOrAdd(type, FindProperties);
            var setters = new List<(int Ordinal, PropertyInfo Property)>();
            var used = new HashSet<PropertyInfo>();

            for (int ordinal = 0; ordinal < reader.FieldCount; ordinal++)
            {
                string column = reader.GetName(ordinal);
                if ((properties.TryGetValue(column, out PropertyInfo property) || properties.TryGetValue(Plain(column), out property)) && used.Add(property))
                {
                    setters.Add((ordinal, property));
                }
            }

            return row =>
            {
                object item = Activator.CreateInstance(type, nonPublic: true);
                foreach ((int ordinal, PropertyInfo property) in setters)
                {
                    property.SetValue(item, Convert(row, ordinal, property.PropertyType));
                }
                return (T)item;
            };
        }

        internal static bool IsScalar(Type type)
        {
            Type target = Nullable.GetUnderlyingType(type) ?? type;
            return target.IsPrimitive || target.IsEnum || target == typeof(string) || target == typeof(decimal) ||
                   target == typeof(Guid) || target == typeof(DateTime) || target == typeof(DateTimeOffset) ||
                   target == typeof(TimeSpan) || target == typeof(byte[]) || target == typeof(object);
        }

        private static object Convert(DbDataReader row, int ordinal, Type type)
        {
            object value = row.GetValue(ordinal);
            try
            {
                return DbValue.FromDb(value, type);
            }
            catch (Exception exception) when (exception is FormatException || exception is InvalidCastException || exception is OverflowException || exception is ArgumentException)
            {
                throw new InvalidCastException("Column '" + row.GetName(ordinal) + "' (" + value.GetType().Name + ") cannot be read as " + type.Name + ".", exception);
            }
        }

        private static Dictionary<string, PropertyInfo> FindProperties(Type type)
        {
            var properties = new Dictionary<string, PropertyInfo>(StringComparer.OrdinalIgnoreCase);

            // walk the hierarchy so private setters declared in base classes are found too
            for (Type current = type; current != null && current != typeof(object); current = current.BaseType)
            {
                foreach (PropertyInfo property in current.GetProperties(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (property.GetIndexParameters().Length > 0 || property.GetSetMethod(true) == null)
                        continue;

                    properties.TryAdd(property.Name, property);
                    properties.TryAdd(Plain(property.Name), property);
                }
            }

            return properties;
        }

        private static string Plain(string name)
        {
            return name.Replace("_", string.Empty);
        }
    }
}
