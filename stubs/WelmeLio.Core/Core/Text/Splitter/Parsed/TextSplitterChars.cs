// Replacement of the maker's WelmeLio framework (not served): written from the project's callers.
using System.Collections.Generic;

namespace WelmeLio.Core.Text.Splitter.Parsed
{
    /// <summary>Splits text into trimmed, non-empty snippets at any of the given characters.</summary>
    public class TextSplitterChars : TextSplitterBreak
    {
        private readonly HashSet<char> _setBreakChars;

        public TextSplitterChars(IEnumerable<char> breakChars)
            : base(false, false)
        {
            _setBreakChars = new HashSet<char>(breakChars ?? new char[0]);
        }

        protected override bool IsBreak(char charTest)
        {
            return _setBreakChars.Contains(charTest);
        }

        protected override bool ReturnBreak(char charTest)
        {
            return false;
        }
    }
}
