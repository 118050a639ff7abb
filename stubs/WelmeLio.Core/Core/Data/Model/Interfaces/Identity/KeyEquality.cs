// Replacement of the maker's WelmeLio framework (not served): written from the project's callers.
using System;
using System.Collections.Generic;

namespace WelmeLio.Core.Data.Model.Interfaces.Identity
{
    /// <summary>Compares stored items by their key only.</summary>
    public class KeyEquality<TKey, T> : IEqualityComparer<T>
    {
        private readonly Func<T, TKey> _key;

        public KeyEquality(Func<T, TKey> key)
        {
            _key = key ?? throw new ArgumentNullException(nameof(key));
        }

        public bool Equals(T x, T y)
        {
            if (x == null || y == null)
            {
                return x == null && y == null;
            }

            return EqualityComparer<TKey>.Default.Equals(_key(x), _key(y));
        }

        public int GetHashCode(T obj)
        {
            TKey key = obj == null ? default : _key(obj);
            return key == null ? 0 : EqualityComparer<TKey>.Default.GetHashCode(key);
        }
    }
}
