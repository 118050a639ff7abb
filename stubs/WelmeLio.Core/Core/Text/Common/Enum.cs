// Replacement of the maker's WelmeLio framework (not served): written from the project's callers.
using System;
using System.Collections.Generic;
using System.Reflection;
using WelmeLio.Core.Text.Extensions;

namespace WelmeLio.Core.Text.Common
{
    /// <summary>The values of an enumeration for a list to choose from.</summary>
    public static class Enum<T>
        where T : struct, Enum
    {
        /// <summary>
        /// Each value once, in declared order, shown by the first name declared for it made readable ("DateAdded" as
        /// "Date Added"); a first entry of the given text (with the default value) heads the list when one is given.
        /// </summary>
        public static IEnumerable<ListEntry<T>> GetDisplayList(string strFirstEntry = null)
        {
            if (strFirstEntry != null)
            {
                yield return new ListEntry<T>(strFirstEntry, default(T));
            }

            HashSet<T> setShown = new HashSet<T>();
            foreach (FieldInfo field in typeof(T).GetFields(BindingFlags.Public | BindingFlags.Static))
            {
                T value = (T)field.GetValue(null);
                if (setShown.Add(value))
                {
                    yield return new ListEntry<T>(field.Name.AddSpace(), value);
                }
            }
        }
    }
}
