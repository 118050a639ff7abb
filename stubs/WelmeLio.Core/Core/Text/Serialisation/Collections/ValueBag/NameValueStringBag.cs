// Replacement of the maker's WelmeLio framework (not served): written from the project's callers.
using System;

namespace WelmeLio.Core.Text.Serialisation.Collections.ValueBag
{
    /// <summary>Text values by name; names compare ignoring case.</summary>
    public class NameValueStringBag : ValueListBase<string, string>
    {
        public NameValueStringBag()
            : base(StringComparer.OrdinalIgnoreCase)
        {
        }
    }
}
