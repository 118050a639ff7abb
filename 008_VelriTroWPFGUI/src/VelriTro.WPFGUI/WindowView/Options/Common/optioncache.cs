/*
 * Keeps an in-memory map from setting paths to values in front of a backing store. Subclasses
 * supply that store through FetchValue and StoreValue. Reads fill the map on first use. Writes
 * only touch the map and add to a change count. Save pushes every cached entry to the store and
 * resets the count, while Clear discards the map without storing anything.
 */
using System;
using System.Collections.Generic;
using VelriTro.WPFGUI.WindowView.Options.Interface;

namespace VelriTro.WPFGUI.WindowView.Options.Common
{
    /// <summary>
    /// 
    /// http://stackoverflow.com/questions/468385/does-c-sharp-have-a-dynamic-dictionary-type
    /// 
    /// </summary>
    public abstract class OptionCache : IOptionCache
    {
        /// <summary>
        /// Keys ignore case, so "LinkCheck/NewEnabled" and "linkcheck/newenabled" share one entry.
        /// </summary>
        private readonly Dictionary<string, object> _dictionaryCache = new Dictionary<string, object>(StringComparer.InvariantCultureIgnoreCase);

        private int _intChangeCount;

        #region IOptionCache Members

        public int ChangeCount
        {
            get { return _intChangeCount; }
        }

        /// <summary>
        /// A cached value of another type is ignored and fetched again. For example, a cached int
        /// 15 read with GetValue&lt;bool&gt; goes to FetchValue, and the result, or objDefault when
        /// the fetched value is not a T, replaces the entry.
        /// </summary>
        public T GetValue<T>(string strPath, T objDefault)
        {
            object objCachedValue;
            if (_dictionaryCache.TryGetValue(strPath, out objCachedValue) && objCachedValue is T)
                return (T)objCachedValue;

            objCachedValue = FetchValue(strPath, objDefault);
            if (objCachedValue is T)
            {
                _dictionaryCache[strPath] = objCachedValue;
                return (T)objCachedValue;
            }

            _dictionaryCache[strPath] = objDefault;
            return objDefault;
        }

        /// <summary>
        /// Returns false and counts nothing only when a cached entry already equals the value. With
        /// no entry the write always counts, even if the store already holds the same value;
        /// setting true twice counts once.
        /// </summary>
        public bool SetValue<T>(string strPath, T tValue)
        {
            object objCachedValue;
            if (_dictionaryCache.TryGetValue(strPath, out objCachedValue) && Equals(objCachedValue, tValue))
                return false;

            _dictionaryCache[strPath] = tValue;
            ++_intChangeCount;

            return true;
        }

        public T GetValueDirect<T>(string strPath, T objDefault)
        {
            object value = FetchValue(strPath, objDefault);
            if (value is T)
                return (T)value;

            return objDefault;
        }

        /// <summary>
        /// Entries that were only read, including cached defaults, are passed to StoreValue along
        /// with the changed ones.
        /// </summary>
        public void Save()
        {
            foreach (var kvp in _dictionaryCache)
            {
                StoreValue(kvp.Key, kvp.Value);
            }

            _intChangeCount = 0;
        }

        /// <summary>
        /// Later reads fetch from the store again, because the map is empty.
        /// </summary>
        public void Clear()
        {
            _dictionaryCache.Clear();
            _intChangeCount = 0;
        }

        #endregion

        protected abstract T FetchValue<T>(string strPath, T objDefault);
        protected abstract bool StoreValue<T>(string strPath, T objValue);
    }
}
