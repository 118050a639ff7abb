// Replacement of the maker's WelmeLio framework (not served): written from the project's callers.
using System.Collections.Generic;

namespace WelmeLio.Core.Data.Schema.Model
{
    /// <summary>An index of a table: its (database-wide) name and its columns in order.</summary>
    public class Index
    {
        public Index(string name, string tableName)
        {
            Name = name;
            TableName = tableName;
            Fields = new List<string>();
        }

        public string Name { get; }

        public string TableName { get; }

        public List<string> Fields { get; }
    }
}
