// Replacement of the maker's WelmeLio framework (not served): written from the project's callers.
using System.Linq;

namespace WelmeLio.Core.Data.Persistance
{
    /// <summary>Statements built from a table definition.</summary>
    public static class QueryFactory
    {
        /// <summary>SELECT of the summed byte size of all values of the table's rows; a WHERE may be appended.</summary>
        public static string SelectSizeStatement(Table table)
        {
            string sizes = string.Join(" + ", table.Fields.Select(field => "IFNULL(LENGTH(CAST(" + Quote(field.Name) + " AS BLOB)), 0)"));

            return "SELECT IFNULL(SUM(" + sizes + "), 0) FROM " + Quote(table.Name);
        }

        internal static string Quote(string name)
        {
            return "[" + name.Replace("]", "]]") + "]";
        }
    }
}
