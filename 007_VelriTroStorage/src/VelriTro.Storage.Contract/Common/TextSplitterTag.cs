/*
 * Splits typed text into tag names: breaks on the listed characters and on anything
 * NameHelper.IsAllowed rejects, but not on plain spaces.
 */
using System.Collections.Generic;
using WelmeLio.Core.Text.Splitter.Parsed;

namespace VelriTro.Storage.Contract.Common
{
    public class TextSplitterTag : TextSplitterBreak
    {
        private HashSet<char> _setBreakChars = ['|', '#', ',', ';', '\\', '/', '\r', '\n', '\t'];

        public TextSplitterTag() : base(isEmptyAllowed: false, startNewSnippetOnBreak: false) { }

        /// <summary>
        /// The set is checked before whitespace, so tab, CR and LF split tags while an ordinary
        /// space stays inside a tag such as "red car". Other rejected characters, such as '{' or a
        /// control character, also split.
        /// </summary>
        protected override bool IsBreak(char charTest)
        {
            // Break on any check character definition
            if (_setBreakChars.Contains(charTest))
            {
                return true;
            }

            // Only break on characters that are not valid
            if (char.IsWhiteSpace(charTest))
            {
                return false;
            }

            return !NameHelper.IsAllowed(charTest);
        }

        protected override bool ReturnBreak(char charTest)
        {
            return false;
        }
    }
}
