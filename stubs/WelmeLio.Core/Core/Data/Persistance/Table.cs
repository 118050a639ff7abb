// Replacement of the maker's WelmeLio framework (not served): written from the project's callers.
using System.Collections.Generic;
using System.Linq;
using WelmeLio.Core.Data.Schema.Model.Table;
using Index = WelmeLio.Core.Data.Schema.Model.Index;

namespace WelmeLio.Core.Data.Persistance
{
    /// <summary>A table definition: name, columns and indexes, built from a class or read from a database.</summary>
    public class Table
    {
        public Table(string name)
        {
            Name = name;
            Fields = new FieldCollection();
            Indexes = new List<Index>();
        }

        public string Name { get; }

        public FieldCollection Fields { get; }

        public List<Index> Indexes { get; }

        /// <summary>The key columns, in column order.</summary>
        public IEnumerable<Field> Keys => Fields.Where(column => column.IsKey);

        /// <summary>True when the other table is missing or its columns are not the same set of names as these.</summary>
        public bool IsDifferent(Table other)
        {
            if (other == null || other.Fields.Count != Fields.Count)
                return true;

            return Fields.Any(field => !other.Fields.Contains(field.Name));
        }
    }
}
