// Replacement of the maker's WelmeLio framework (not served): written from the project's callers.
using System;
using System.Collections.Generic;

namespace WelmeLio.Core.Collections
{
    /// <summary>Maps types to values: an object resolves to the value of its own type, else of its nearest base type, else of an interface it has.</summary>
    public class TypeToValueMappper<TValue>
    {
        private readonly Dictionary<Type, TValue> _map = new Dictionary<Type, TValue>();

        public void Add<TKey>(TValue value)
        {
            Add(typeof(TKey), value);
        }

        public void Add(Type type, TValue value)
        {
            lock (_map)
            {
                _map[type] = value;
            }
        }

        /// <summary>The value for the object's type; default when the object is null or no type of it is mapped.</summary>
        public TValue Resolve(object instance)
        {
            return instance == null ? default : Resolve(instance.GetType());
        }

        public TValue Resolve(Type type)
        {
            lock (_map)
            {
                for (Type typeWalk = type; typeWalk != null; typeWalk = typeWalk.BaseType)
                {
                    if (_map.TryGetValue(typeWalk, out TValue value))
                    {
                        return value;
                    }
                }

                foreach (Type typeInterface in type.GetInterfaces())
                {
                    if (_map.TryGetValue(typeInterface, out TValue value))
                    {
                        return value;
                    }
                }

                return default;
            }
        }
    }
}
