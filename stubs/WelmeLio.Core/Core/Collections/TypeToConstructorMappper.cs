// Replacement of the maker's WelmeLio framework (not served): written from the project's callers.
using System;

namespace WelmeLio.Core.Collections
{
    /// <summary>Maps a type to the type to construct for it: an object gives a new instance of the type registered for its own type, else for its nearest base type or an interface.</summary>
    public class TypeToConstructorMappper
    {
        private readonly TypeToValueMappper<Type> _map = new TypeToValueMappper<Type>();

        public void Register<TKey, TCreate>()
        {
            _map.Add<TKey>(typeof(TCreate));
        }

        /// <summary>A new instance of the type registered for the key's type, built with the constructor that takes the arguments; null when none is registered.</summary>
        public object Create(object key, params object[] args)
        {
            Type type = _map.Resolve(key);
            return type == null ? null : Activator.CreateInstance(type, args);
        }

        public TResult Create<TKey, TResult>(TKey key, params object[] args)
        {
            return (TResult)Create((object)key, args);
        }
    }
}
