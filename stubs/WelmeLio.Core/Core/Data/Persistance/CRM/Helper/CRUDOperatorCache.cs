// Replacement of the maker's WelmeLio framework (not served): written from the project's callers.
using System;
using System.Collections.Concurrent;
using WelmeLio.Core.Data.Persistance.CRM.Interface;

namespace WelmeLio.Core.Data.Persistance.CRM.Helper
{
    /// <summary>One CRUD operator per entity class, shared by all connections (each call names its connection).</summary>
    public static class CRUDOperatorCache
    {
        private static readonly ConcurrentDictionary<Type, object> _operators = new ConcurrentDictionary<Type, object>();

        public static ICRUDOperator<T> Operator<T>(IScopeConnection connection)
        {
            if (connection == null)
                throw new ArgumentNullException(nameof(connection));

            return (ICRUDOperator<T>)_operators.GetOrAdd(typeof(T), _ => new CRUDOperator<T>());
        }
    }
}
