// Replacement of the maker's WelmeLio framework (not served): written from the project's callers.
using System;
using System.Collections.ObjectModel;
using System.Reflection;

namespace WelmeLio.Core.Data.Schema.Model.Table
{
    /// <summary>A column of a table definition.</summary>
    public class Field
    {
        public Field(string name, Type dataType)
        {
            Name = name;
            DataType = dataType;
        }

        public string Name { get; }

        /// <summary>The .NET type of the values, without Nullable.</summary>
        public Type DataType { get; }

        /// <summary>The declared column type when read from a database; null when built from a class.</summary>
        public string SqlType { get; set; }

        public bool IsKey { get; set; }

        public bool IsNullable { get; set; }

        public int? MaxLength { get; set; }

        /// <summary>Long text ([DataType(DataType.Text)]).</summary>
        public bool IsText { get; set; }

        /// <summary>The [DefaultValue] of the property (enums as their number), or null.</summary>
        public object DefaultValue { get; set; }

        /// <summary>The property the column comes from, when built from a class.</summary>
        internal PropertyInfo Property { get; set; }
    }

    /// <summary>The columns of a table in order, found by name regardless of case.</summary>
    public class FieldCollection : KeyedCollection<string, Field>
    {
        public FieldCollection()
            : base(StringComparer.OrdinalIgnoreCase)
        {
        }

        protected override string GetKeyForItem(Field item)
        {
            return item.Name;
        }
    }
}
