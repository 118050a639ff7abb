// Replacement of the maker's WelmeLio framework (not served): written from the project's callers.
using System;

namespace WelmeLio.Core.Data.Schema
{
    /// <summary>A class or column that cannot be turned into a table definition.</summary>
    public class SchemaException : Exception
    {
        public SchemaException(string message)
            : base(message)
        {
        }
    }
}
