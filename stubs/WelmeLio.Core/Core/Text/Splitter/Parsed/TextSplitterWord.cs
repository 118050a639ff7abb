// Replacement of the maker's WelmeLio framework (not served): written from the project's callers.
using System.Collections.Generic;
using System.Text;
using WelmeLio.Core.Text.Helper;

namespace WelmeLio.Core.Text.Splitter.Parsed
{
    /// <summary>
    /// Splits text into words at white space. Punctuation ending a word comes as a snippet of its own
    /// ("end." gives "end", "."), and each line break comes as null, so that paragraphs can be rebuilt.
    /// </summary>
    public class TextSplitterWord
    {
        public IEnumerable<string> Split(string strText)
        {
            StringBuilder sbWord = new StringBuilder();
            string strSource = strText ?? string.Empty;

            for (int i = 0; i < strSource.Length; i++)
            {
                char charTest = strSource[i];

                if (!char.IsWhiteSpace(charTest))
                {
                    sbWord.Append(charTest);
                    continue;
                }

                foreach (string strSnippet in FlushWord(sbWord))
                {
                    yield return strSnippet;
                }

                if (CharHelper.IsLineBreak(charTest))
                {
                    if (charTest == '\r' && i + 1 < strSource.Length && strSource[i + 1] == '\n')
                    {
                        i++;
                    }

                    yield return null;
                }
            }

            foreach (string strSnippet in FlushWord(sbWord))
            {
                yield return strSnippet;
            }
        }

        private static IEnumerable<string> FlushWord(StringBuilder sbWord)
        {
            if (sbWord.Length == 0)
            {
                yield break;
            }

            int iEnd = sbWord.Length;
            while (iEnd > 0 && char.IsPunctuation(sbWord[iEnd - 1]))
            {
                iEnd--;
            }

            string strWord = sbWord.ToString();
            sbWord.Clear();

            if (iEnd > 0)
            {
                yield return strWord.Substring(0, iEnd);
            }

            for (int i = iEnd; i < strWord.Length; i++)
            {
                yield return strWord[i].ToString();
            }
        }
    }
}
