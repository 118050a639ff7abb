// Replacement of the maker's WelmeLio framework (not served): written from the project's callers.
using System.Collections;
using System.Collections.Generic;

namespace WelmeLio.Core.Text.Serialisation.Collections.ValueSet
{
    /// <summary>Distinct keys in the order they were added, compared by the given comparer.</summary>
    internal sealed class OrderedKeys<TKey> : IEnumerable<TKey>
    {
        private readonly List<TKey> _listKeys = new List<TKey>();
        private readonly IEqualityComparer<TKey> _comparer;

        public OrderedKeys(IEqualityComparer<TKey> comparer)
        {
            _comparer = comparer ?? EqualityComparer<TKey>.Default;
        }

        public void Add(TKey key)
        {
            _listKeys.Add(key);
        }

        public bool Remove(TKey key)
        {
            int iIndex = _listKeys.FindIndex(keyTest => _comparer.Equals(keyTest, key));
            if (iIndex < 0)
            {
                return false;
            }

            _listKeys.RemoveAt(iIndex);
            return true;
        }

        public IEnumerator<TKey> GetEnumerator() => _listKeys.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
