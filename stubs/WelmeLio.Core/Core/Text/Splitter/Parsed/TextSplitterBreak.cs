// Replacement of the maker's WelmeLio framework (not served): written from the project's callers.
using System.Collections.Generic;
using System.Text;

namespace WelmeLio.Core.Text.Splitter.Parsed
{
    /// <summary>
    /// Splits text into trimmed snippets at the characters that IsBreak names. A break that ReturnBreak names is
    /// returned as a snippet of its own, or, with startNewSnippetOnBreak, begins the next snippet.
    /// </summary>
    public abstract class TextSplitterBreak
    {
        private readonly bool _isEmptyAllowed;
        private readonly bool _startNewSnippetOnBreak;

        protected TextSplitterBreak(bool isEmptyAllowed, bool startNewSnippetOnBreak)
        {
            _isEmptyAllowed = isEmptyAllowed;
            _startNewSnippetOnBreak = startNewSnippetOnBreak;
        }

        protected abstract bool IsBreak(char charTest);

        protected abstract bool ReturnBreak(char charTest);

        public IEnumerable<string> Split(string strText)
        {
            StringBuilder sbSnippet = new StringBuilder();

            foreach (char charTest in strText ?? string.Empty)
            {
                if (!IsBreak(charTest))
                {
                    sbSnippet.Append(charTest);
                    continue;
                }

                string strSnippet = sbSnippet.ToString().Trim();
                sbSnippet.Clear();

                if (strSnippet.Length > 0 || _isEmptyAllowed)
                {
                    yield return strSnippet;
                }

                if (ReturnBreak(charTest))
                {
                    if (_startNewSnippetOnBreak)
                    {
                        sbSnippet.Append(charTest);
                    }
                    else
                    {
                        yield return charTest.ToString();
                    }
                }
            }

            string strLast = sbSnippet.ToString().Trim();
            if (strLast.Length > 0)
            {
                yield return strLast;
            }
        }
    }
}
