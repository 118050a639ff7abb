// Replacement of the maker's WelmeLio framework (not served): written from the project's callers.
using System;

namespace WelmeLio.Core.Data.Model.Attributes
{
    /// <summary>Puts a column in a named index of its table; columns sharing a name form one index, in declaration order.</summary>
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = true)]
    public sealed class IndexAttribute : Attribute
    {
        public IndexAttribute(string name)
        {
            Name = name;
        }

        public string Name { get; }
    }
}
