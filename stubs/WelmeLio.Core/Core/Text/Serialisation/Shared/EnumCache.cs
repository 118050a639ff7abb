// Replacement of the maker's WelmeLio framework (not served): written from the project's callers.
using System;
using System.Collections.Generic;

namespace WelmeLio.Core.Text.Serialisation.Shared
{
    /// <summary>Enum values by name (case-insensitive), looked up once; names that are not values give the default.</summary>
    public class EnumCache<T> where T : struct, Enum
    {
        private readonly T _valueDefault;
        private readonly Dictionary<string, T> _dictValues = new Dictionary<string, T>(StringComparer.OrdinalIgnoreCase);

        public EnumCache(T valueDefault)
        {
            _valueDefault = valueDefault;

            foreach (string strName in Enum.GetNames<T>())
            {
                _dictValues[strName] = Enum.Parse<T>(strName);
            }
        }

        public T Parse(string strName)
        {
            if (string.IsNullOrEmpty(strName))
            {
                return _valueDefault;
            }

            return _dictValues.TryGetValue(strName.Trim(), out T value) ? value : _valueDefault;
        }
    }
}
