// Replacement of the maker's WelmeLio framework (not served): written from the project's callers.
using System.Text;

namespace WelmeLio.Core.Text.Cleaner
{
    /// <summary>
    /// Cleans a line of text: every run of white space (line breaks and tabs included) and control characters
    /// becomes one separator, and the ends are trimmed.
    /// </summary>
    public class TextCleanerSpace
    {
        private readonly string _strSeparator;

        public TextCleanerSpace(string strSeparator)
        {
            _strSeparator = strSeparator ?? " ";
        }

        public string CleanText(string strText)
        {
            if (string.IsNullOrEmpty(strText))
            {
                return strText;
            }

            StringBuilder sbClean = new StringBuilder(strText.Length);
            bool bPendingSeparator = false;

            foreach (char charTest in strText)
            {
                if (IsDropped(charTest))
                {
                    continue;
                }

                if (IsSpace(charTest))
                {
                    bPendingSeparator = sbClean.Length > 0;
                    continue;
                }

                if (bPendingSeparator)
                {
                    sbClean.Append(_strSeparator);
                    bPendingSeparator = false;
                }

                sbClean.Append(charTest);
            }

            return sbClean.ToString();
        }

        /// <summary>Characters removed without leaving a separator.</summary>
        protected virtual bool IsDropped(char charTest)
        {
            return false;
        }

        protected virtual bool IsSpace(char charTest)
        {
            return char.IsWhiteSpace(charTest) || char.IsControl(charTest);
        }
    }
}
