// Replacement of the maker's WelmeLio framework (not served): written from the project's callers.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Linq;
using System.Reflection;
using WelmeLio.Core.Data.Model.Attributes;
using WelmeLio.Core.Data.Schema;
using WelmeLio.Core.Data.Schema.Model.Table;
using Index = WelmeLio.Core.Data.Schema.Model.Index;

namespace WelmeLio.Core.Data.Persistance.Helper
{
    /// <summary>Reads the table definition of an entity class from its attributes ([Table], [Key], [Required], [MaxLength], [DataType], [DefaultValue], [Index]).</summary>
    public class DTOParser
    {
        private static readonly ConcurrentDictionary<Type, Table> _tables = new ConcurrentDictionary<Type, Table>();

        public Table GetTableDefinition<T>()
        {
            return GetTableDefinition(typeof(T));
        }

        internal static Table GetTableDefinition(Type type)
        {
            return _tables.GetOrAdd(type, Parse);
        }

        private static Table Parse(Type type)
        {
            TableAttribute tableAttribute = type.GetCustomAttribute<TableAttribute>();
            if (tableAttribute == null)
                throw new SchemaException(type.FullName + " has no [Table] attribute.");

            var table = new Table(tableAttribute.Name);
            var indexes = new Dictionary<string, Index>(StringComparer.OrdinalIgnoreCase);

            IEnumerable<PropertyInfo> properties = type
                .GetProperties(BindingFlags.Instance | BindingFlags.Public)
                .Where(property => property.GetIndexParameters().Length == 0 && property.GetGetMethod() != null && property.GetSetMethod(true) != null)
                .OrderBy(property => property.MetadataToken);

            foreach (PropertyInfo property in properties)
            {
                Type nullableOf = Nullable.GetUnderlyingType(property.PropertyType);
                Type dataType = nullableOf ?? property.PropertyType;

                var field = new Field(property.Name, dataType)
                {
                    Property = property,
                    IsKey = property.IsDefined(typeof(KeyAttribute)),
                    MaxLength = property.GetCustomAttribute<MaxLengthAttribute>()?.Length,
                    IsText = property.GetCustomAttribute<DataTypeAttribute>()?.DataType == DataType.Text
                };

                bool required = field.IsKey || property.IsDefined(typeof(RequiredAttribute));
                field.IsNullable = !required && (nullableOf != null || !dataType.IsValueType);

                object defaultValue = property.GetCustomAttribute<DefaultValueAttribute>()?.Value;
                field.DefaultValue = defaultValue is Enum ? Convert.ToInt64(defaultValue) : defaultValue;

                table.Fields.Add(field);

                foreach (IndexAttribute indexAttribute in property.GetCustomAttributes<IndexAttribute>())
                {
                    if (!indexes.TryGetValue(indexAttribute.Name, out Index index))
                    {
                        // index names are global in a database: prefix the table name
                        index = new Index(table.Name + "_" + indexAttribute.Name, table.Name);
                        indexes.Add(indexAttribute.Name, index);
                        table.Indexes.Add(index);
                    }
                    index.Fields.Add(field.Name);
                }
            }

            if (table.Fields.Count == 0)
                throw new SchemaException(type.FullName + " has no columns.");

            return table;
        }
    }
}
