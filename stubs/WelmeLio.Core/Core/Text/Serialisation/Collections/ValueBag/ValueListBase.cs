// Replacement of the maker's WelmeLio framework (not served): written from the project's callers.
using System.Collections;
using System.Collections.Generic;
using WelmeLio.Core.Text.Serialisation.Collections.ValueSet;

namespace WelmeLio.Core.Text.Serialisation.Collections.ValueBag
{
    /// <summary>
    /// Values by key, kept in the order first added. Reading a missing key through the indexer gives the default
    /// value (null for strings); writing replaces or adds; null keys are never stored.
    /// </summary>
    public abstract class ValueListBase<TKey, TValue> : IEnumerable<KeyValuePair<TKey, TValue>>
    {
        private readonly OrderedKeys<TKey> _keys;
        private readonly Dictionary<TKey, TValue> _values;

        protected ValueListBase(IEqualityComparer<TKey> comparer)
        {
            _values = new Dictionary<TKey, TValue>(comparer ?? EqualityComparer<TKey>.Default);
            _keys = new OrderedKeys<TKey>(_values.Comparer);
        }

        public int Count => _values.Count;

        public IEnumerable<TKey> Keys => _keys;

        public TValue this[TKey key]
        {
            get => GetValue(key, default(TValue));
            set => SetValue(key, value);
        }

        public bool Contains(TKey key)
        {
            return key != null && _values.ContainsKey(key);
        }

        public TValue GetValue(TKey key, TValue valueDefault)
        {
            return key != null && _values.TryGetValue(key, out TValue value) ? value : valueDefault;
        }

        /// <summary>Sets the value, replacing the one of the same key (a null key is ignored).</summary>
        public void SetValue(TKey key, TValue value)
        {
            if (key == null)
            {
                return;
            }

            if (!_values.ContainsKey(key))
            {
                _keys.Add(key);
            }

            _values[key] = value;
        }

        /// <summary>Sets the value only when the key has none yet; true when set.</summary>
        public bool SetValueIfMissing(TKey key, TValue value)
        {
            if (key == null || _values.ContainsKey(key))
            {
                return false;
            }

            SetValue(key, value);
            return true;
        }

        public bool Remove(TKey key)
        {
            if (key == null || !_values.Remove(key))
            {
                return false;
            }

            _keys.Remove(key);
            return true;
        }

        public IEnumerator<KeyValuePair<TKey, TValue>> GetEnumerator()
        {
            foreach (TKey key in _keys)
            {
                yield return new KeyValuePair<TKey, TValue>(key, _values[key]);
            }
        }

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
