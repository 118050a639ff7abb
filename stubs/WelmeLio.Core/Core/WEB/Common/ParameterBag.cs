// Replacement of the maker's WelmeLio framework (not served): written from the project's callers.
using System;
using System.Collections.Generic;
using WelmeLio.Core.Text.Serialisation.Collections.ValueBag;

namespace WelmeLio.Core.WEB.Common
{
    /// <summary>The attributes of a markup tag (or name=value header entries): names are case-insensitive, order is kept, a missing name reads as null.</summary>
    public class ParameterBag : ValueListBase<string, string>
    {
        public ParameterBag() : base(StringComparer.OrdinalIgnoreCase)
        {
        }

        public IEnumerable<string> Names => Keys;

        /// <summary>Adds a value as parsed: the first of a repeated name wins, as in browsers.</summary>
        public void AddParsed(string strName, string strValue)
        {
            if (string.IsNullOrEmpty(strName)) return;
            SetValueIfMissing(strName, strValue);
        }

        public ParameterBag Clone()
        {
            ParameterBag bagCopy = new ParameterBag();
            foreach (KeyValuePair<string, string> pair in this)
            {
                bagCopy.SetValue(pair.Key, pair.Value);
            }
            return bagCopy;
        }
    }
}
