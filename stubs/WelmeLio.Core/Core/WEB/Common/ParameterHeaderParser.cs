// Replacement of the maker's WelmeLio framework (not served): written from the project's callers.
using System;
using System.Collections.Generic;
using System.Text;

namespace WelmeLio.Core.WEB.Common
{
    /// <summary>
    /// Reads name=value entries from header-like or INI-like text. Entries end at line ends and ';'; with ExitMode.Comma also at
    /// a comma followed by another "name=" (so commas inside values stay); with ExitMode.DoubleQuote a value may be quoted
    /// (quotes removed, \" kept as a quote). Section lines ("[InternetShortcut]") and lines without '=' are skipped.
    /// </summary>
    public class ParameterHeaderParser
    {
        [Flags]
        public enum ExitMode
        {
            None = 0,
            DoubleQuote = 1,
            Comma = 2
        }

        /// <summary>One name=value entry; names and values trimmed.</summary>
        public class Entry
        {
            public Entry(string strName, string strValue)
            {
                Name = strName;
                Value = strValue;
            }

            public string Name { get; }

            public string Value { get; }

            public override string ToString() => Name + "=" + Value;
        }

        private readonly ExitMode _exitMode;

        public ParameterHeaderParser(ExitMode exitMode)
        {
            _exitMode = exitMode;
        }

        public IEnumerable<Entry> ProcessExpression(string strExpression)
        {
            List<Entry> listEntries = new List<Entry>();
            if (string.IsNullOrEmpty(strExpression)) return listEntries;

            int iPos = 0;
            int iLength = strExpression.Length;
            while (iPos < iLength)
            {
                // name
                int iNameStart = iPos;
                while (iPos < iLength && strExpression[iPos] != '=' && !IsEntryEnd(strExpression, iPos)) iPos++;

                string strName = strExpression.Substring(iNameStart, iPos - iNameStart).Trim();
                if (iPos >= iLength || strExpression[iPos] != '=')
                {
                    iPos++;
                    continue;
                }
                iPos++;

                // value
                StringBuilder sbValue = new StringBuilder();
                while (iPos < iLength && (strExpression[iPos] == ' ' || strExpression[iPos] == '\t')) iPos++;

                if ((_exitMode & ExitMode.DoubleQuote) != 0 && iPos < iLength && strExpression[iPos] == '"')
                {
                    iPos++;
                    while (iPos < iLength && strExpression[iPos] != '"')
                    {
                        if (strExpression[iPos] == '\\' && iPos + 1 < iLength && strExpression[iPos + 1] == '"') iPos++;
                        sbValue.Append(strExpression[iPos]);
                        iPos++;
                    }
                    iPos++;
                    while (iPos < iLength && !IsEntryEnd(strExpression, iPos)) iPos++;
                }
                else
                {
                    while (iPos < iLength && !IsEntryEnd(strExpression, iPos))
                    {
                        sbValue.Append(strExpression[iPos]);
                        iPos++;
                    }
                }
                iPos++;

                if (strName.Length > 0 && !strName.StartsWith("[", StringComparison.Ordinal))
                {
                    listEntries.Add(new Entry(strName, sbValue.ToString().Trim()));
                }
            }
            return listEntries;
        }

        private bool IsEntryEnd(string strText, int iPos)
        {
            char chValue = strText[iPos];
            if (chValue == '\n' || chValue == '\r' || chValue == ';') return true;
            if (chValue != ',' || (_exitMode & ExitMode.Comma) == 0) return false;

            // a comma ends the entry only when a "name=" follows
            int iScan = iPos + 1;
            while (iScan < strText.Length && char.IsWhiteSpace(strText[iScan]) && strText[iScan] != '\n') iScan++;
            int iNameStart = iScan;
            while (iScan < strText.Length && (char.IsLetterOrDigit(strText[iScan]) || strText[iScan] == '-' || strText[iScan] == '_' || strText[iScan] == '.')) iScan++;
            return iScan > iNameStart && iScan < strText.Length && strText[iScan] == '=';
        }
    }
}
