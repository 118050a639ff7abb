// Replacement of the maker's WelmeLio framework (not served): written from the project's callers.
using System.Collections;
using System.Collections.Generic;

namespace WelmeLio.Core.Collections
{
    /// <summary>A set of items handed to other code, which can count, walk and test it but not change it.</summary>
    public class ReadOnlySet<T> : IReadOnlyCollection<T>
    {
        private readonly ICollection<T> _items;
        private readonly HashSet<T> _lookup;

        /// <summary>Wraps the items; with bCopy they are copied first, so later changes to the source do not show.</summary>
        public ReadOnlySet(IEnumerable<T> items, bool bCopy = false)
        {
            items ??= new T[0];
            if (!bCopy && items is ICollection<T> collection)
            {
                _items = collection;
            }
            else
            {
                List<T> list = new List<T>();
                _lookup = new HashSet<T>();
                foreach (T item in items)
                {
                    if (_lookup.Add(item))
                    {
                        list.Add(item);
                    }
                }

                _items = list;
            }
        }

        public int Count => _items.Count;

        public bool Contains(T item)
        {
            return _lookup?.Contains(item) ?? _items.Contains(item);
        }

        public IEnumerator<T> GetEnumerator()
        {
            return _items.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
