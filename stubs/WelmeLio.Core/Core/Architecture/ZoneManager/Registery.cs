// Replacement of the maker's WelmeLio framework (not served): written from the project's callers.
using System;
using System.Collections.Generic;

namespace WelmeLio.Core.Architecture.ZoneManager
{
    /// <summary>
    /// The objects a zone's parts share: one per type given to Set (set again, it replaces the one before), any number
    /// given to Add. Locate finds one of a type or interface, asking the parent zone's registry when the zone has none.
    /// </summary>
    public class Registery
    {
        private readonly object _lock = new object();
        private readonly Registery _parent;
        private readonly Dictionary<Type, object> _set = new Dictionary<Type, object>();
        private readonly List<object> _added = new List<object>();

        public Registery(Registery parent)
        {
            _parent = parent;
        }

        /// <summary>An object came into the registry.</summary>
        public event Action<object> ModelAdded;

        /// <summary>An object left the registry (replaced by Set, or Set to null).</summary>
        public event Action<object> ModelRemoved;

        /// <summary>Makes value the registry's T (null removes it); returns value.</summary>
        public T Set<T>(T value)
        {
            object previous;
            lock (_lock)
            {
                _set.TryGetValue(typeof(T), out previous);
                if (ReferenceEquals(previous, value))
                {
                    return value;
                }

                if (value == null)
                {
                    _set.Remove(typeof(T));
                }
                else
                {
                    _set[typeof(T)] = value;
                }
            }

            if (previous != null)
            {
                ModelRemoved?.Invoke(previous);
            }

            if (value != null)
            {
                ModelAdded?.Invoke(value);
            }

            return value;
        }

        /// <summary>Adds value to the registry; returns it.</summary>
        public T Add<T>(T value)
        {
            lock (_lock)
            {
                _added.Add(value);
            }

            ModelAdded?.Invoke(value);
            return value;
        }

        /// <summary>The object set as T, else the first set or added that is a T, else the parent's; default when none.</summary>
        public T Locate<T>()
        {
            lock (_lock)
            {
                if (_set.TryGetValue(typeof(T), out object value))
                {
                    return (T)value;
                }

                foreach (object item in _set.Values)
                {
                    if (item is T found)
                    {
                        return found;
                    }
                }

                foreach (object item in _added)
                {
                    if (item is T found)
                    {
                        return found;
                    }
                }
            }

            return _parent == null ? default : _parent.Locate<T>();
        }
    }
}
