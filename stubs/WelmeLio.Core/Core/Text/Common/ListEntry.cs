// Replacement of the maker's WelmeLio framework (not served): written from the project's callers.
using System;
using System.Collections.Generic;
using System.Linq;

namespace WelmeLio.Core.Text.Common
{
    /// <summary>A choice of a drop-down list: the text shown and the value it stands for.</summary>
    public class ListEntry<T>
    {
        public ListEntry(string strName, T value)
        {
            Name = strName;
            Value = value;
        }

        public string Name { get; }

        public T Value { get; }

        public override string ToString()
        {
            return Name;
        }
    }

    /// <summary>The choices of a drop-down list; without a source, the values of the enum T by name ('_' shown as a space).</summary>
    public class ListEntryCollection<T> : List<ListEntry<T>>
    {
        public ListEntryCollection()
            : this(EnumEntries)
        {
        }

        public ListEntryCollection(Func<IEnumerable<ListEntry<T>>> fetchEntries)
            : base(fetchEntries())
        {
        }

        private static IEnumerable<ListEntry<T>> EnumEntries()
        {
            return typeof(T).IsEnum
                ? Enum.GetValues(typeof(T)).Cast<T>().Select(value => new ListEntry<T>(value.ToString().Replace('_', ' '), value))
                : Enumerable.Empty<ListEntry<T>>();
        }
    }
}
