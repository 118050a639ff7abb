// Replacement of the maker's WelmeLio framework (not served): written from the project's callers.
using System.Collections.Generic;
using WelmeLio.Core.Collections.Interfaces;
using WelmeLio.Core.Extensions.Comparison;

namespace WelmeLio.Core.Data.Model.Formulators
{
    /// <summary>Orders named items by name, ignoring case (ties broken by exact case).</summary>
    public class NameOrder<T> : IComparer<T>
        where T : INamedItem
    {
        public static NameOrder<T> Instance { get; } = new NameOrder<T>();

        public int Compare(T x, T y)
        {
            return (x?.Name).CompareNames(y?.Name);
        }
    }
}
