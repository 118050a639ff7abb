// Replacement of the maker's WelmeLio framework (not served): written from the project's callers.
using System;
using System.Collections.Generic;

namespace WelmeLio.Core.WEB.Markup.ML.Elements
{
    /// <summary>The kinds of token a markup source splits into.</summary>
    internal enum MLTokenType
    {
        Text,
        Open,
        Close,
        Comment,
        Directive,
        CData
    }

    /// <summary>One token of a markup source.</summary>
    internal sealed class MLToken
    {
        public MLTokenType Type;
        public string Name;
        public string Content;
        public bool SelfClosing;
        public List<KeyValuePair<string, string>> Attributes;
    }

    /// <summary>
    /// Splits HTML or XML source into tags, text, comments and directives in document order, forgiving broken markup:
    /// a '&lt;' that does not start a tag is text, an unterminated tag or comment runs to the end.
    /// </summary>
    internal sealed class MLTokenizer
    {
        private readonly string _strSource;
        private int _iPos;

        public MLTokenizer(string strSource)
        {
            _strSource = strSource ?? string.Empty;
        }

        public bool AtEnd => _iPos >= _strSource.Length;

        public bool Next(out MLToken token)
        {
            token = null;
            int iLength = _strSource.Length;
            if (_iPos >= iLength) return false;

            if (!IsTagStart(_iPos))
            {
                int iStart = _iPos;
                int iScan = _iPos + 1;
                while (true)
                {
                    int iNext = _strSource.IndexOf('<', iScan);
                    if (iNext < 0) { iScan = iLength; break; }
                    if (IsTagStart(iNext)) { iScan = iNext; break; }
                    iScan = iNext + 1;
                }
                _iPos = iScan;
                token = new MLToken { Type = MLTokenType.Text, Content = _strSource.Substring(iStart, iScan - iStart) };
                return true;
            }

            char chNext = _strSource[_iPos + 1];
            if (chNext == '!')
            {
                if (string.CompareOrdinal(_strSource, _iPos, "<!--", 0, 4) == 0)
                {
                    int iEnd = _strSource.IndexOf("-->", _iPos + 4, StringComparison.Ordinal);
                    int iContentEnd = iEnd < 0 ? iLength : iEnd;
                    token = new MLToken { Type = MLTokenType.Comment, Content = _strSource.Substring(_iPos + 4, iContentEnd - _iPos - 4) };
                    _iPos = iEnd < 0 ? iLength : iEnd + 3;
                    return true;
                }
                if (string.CompareOrdinal(_strSource, _iPos, "<![CDATA[", 0, 9) == 0)
                {
                    int iEnd = _strSource.IndexOf("]]>", _iPos + 9, StringComparison.Ordinal);
                    int iContentEnd = iEnd < 0 ? iLength : iEnd;
                    token = new MLToken { Type = MLTokenType.CData, Content = _strSource.Substring(_iPos + 9, iContentEnd - _iPos - 9) };
                    _iPos = iEnd < 0 ? iLength : iEnd + 3;
                    return true;
                }
                return ReadDirective(2, out token);
            }
            if (chNext == '?')
            {
                return ReadDirective(1, out token);
            }
            if (chNext == '/')
            {
                int iNameStart = _iPos + 2;
                int iNameEnd = ReadNameEnd(iNameStart);
                int iClose = _strSource.IndexOf('>', iNameEnd);
                token = new MLToken { Type = MLTokenType.Close, Name = _strSource.Substring(iNameStart, iNameEnd - iNameStart) };
                _iPos = iClose < 0 ? iLength : iClose + 1;
                return true;
            }

            return ReadOpenTag(out token);
        }

        /// <summary>Reads the text of a raw-text element (script, style ...) up to its closing tag, which is left to read.</summary>
        public string ReadRawText(string strName)
        {
            int iStart = _iPos;
            int iScan = _iPos;
            while (true)
            {
                int iNext = _strSource.IndexOf("</", iScan, StringComparison.Ordinal);
                if (iNext < 0) { _iPos = _strSource.Length; break; }
                if (iNext + 2 + strName.Length <= _strSource.Length &&
                    string.Compare(_strSource, iNext + 2, strName, 0, strName.Length, StringComparison.OrdinalIgnoreCase) == 0 &&
                    (iNext + 2 + strName.Length == _strSource.Length || !IsNameChar(_strSource[iNext + 2 + strName.Length])))
                {
                    _iPos = iNext;
                    break;
                }
                iScan = iNext + 2;
            }
            return _strSource.Substring(iStart, _iPos - iStart);
        }

        private bool IsTagStart(int iPos)
        {
            if (_strSource[iPos] != '<' || iPos + 1 >= _strSource.Length) return false;
            char chNext = _strSource[iPos + 1];
            if (chNext == '!' || chNext == '?') return true;
            if (chNext == '/') return iPos + 2 < _strSource.Length && IsNameStart(_strSource[iPos + 2]);
            return IsNameStart(chNext);
        }

        private bool ReadDirective(int iSkip, out MLToken token)
        {
            int iStart = _iPos + iSkip;
            int iEnd = _strSource.IndexOf('>', iStart);
            int iContentEnd = iEnd < 0 ? _strSource.Length : iEnd;
            string strContent = _strSource.Substring(iStart, iContentEnd - iStart);
            if (_strSource[_iPos + 1] == '?' && strContent.EndsWith("?", StringComparison.Ordinal))
            {
                strContent = strContent.Substring(0, strContent.Length - 1);
            }
            token = new MLToken { Type = MLTokenType.Directive, Content = strContent };
            _iPos = iEnd < 0 ? _strSource.Length : iEnd + 1;
            return true;
        }

        private bool ReadOpenTag(out MLToken token)
        {
            int iLength = _strSource.Length;
            int iNameStart = _iPos + 1;
            int iPos = ReadNameEnd(iNameStart);

            token = new MLToken { Type = MLTokenType.Open, Name = _strSource.Substring(iNameStart, iPos - iNameStart) };

            while (iPos < iLength)
            {
                char chValue = _strSource[iPos];
                if (chValue == '>') { iPos++; break; }
                if (chValue == '/' && iPos + 1 < iLength && _strSource[iPos + 1] == '>')
                {
                    token.SelfClosing = true;
                    iPos += 2;
                    break;
                }
                if (char.IsWhiteSpace(chValue) || chValue == '/' || chValue == '"' || chValue == '\'' || chValue == '=')
                {
                    iPos++;
                    continue;
                }

                // attribute name
                int iAttrStart = iPos;
                while (iPos < iLength && !char.IsWhiteSpace(_strSource[iPos]) && _strSource[iPos] != '=' && _strSource[iPos] != '>' &&
                       !(_strSource[iPos] == '/' && iPos + 1 < iLength && _strSource[iPos + 1] == '>'))
                {
                    iPos++;
                }
                string strAttrName = _strSource.Substring(iAttrStart, iPos - iAttrStart);

                int iLook = iPos;
                while (iLook < iLength && char.IsWhiteSpace(_strSource[iLook])) iLook++;

                string strAttrValue = string.Empty;
                if (iLook < iLength && _strSource[iLook] == '=')
                {
                    iLook++;
                    while (iLook < iLength && char.IsWhiteSpace(_strSource[iLook])) iLook++;
                    if (iLook < iLength && (_strSource[iLook] == '"' || _strSource[iLook] == '\''))
                    {
                        char chQuote = _strSource[iLook];
                        int iEnd = _strSource.IndexOf(chQuote, iLook + 1);
                        if (iEnd < 0) iEnd = iLength;
                        strAttrValue = _strSource.Substring(iLook + 1, iEnd - iLook - 1);
                        iPos = Math.Min(iEnd + 1, iLength);
                    }
                    else
                    {
                        int iEnd = iLook;
                        while (iEnd < iLength && !char.IsWhiteSpace(_strSource[iEnd]) && _strSource[iEnd] != '>') iEnd++;
                        strAttrValue = _strSource.Substring(iLook, iEnd - iLook);
                        iPos = iEnd;
                    }
                }

                token.Attributes ??= new List<KeyValuePair<string, string>>();
                token.Attributes.Add(new KeyValuePair<string, string>(strAttrName, strAttrValue));
            }

            _iPos = iPos;
            return true;
        }

        private int ReadNameEnd(int iStart)
        {
            int iPos = iStart;
            while (iPos < _strSource.Length && IsNameChar(_strSource[iPos])) iPos++;
            return iPos;
        }

        private static bool IsNameStart(char chValue) => char.IsLetter(chValue) || chValue == '_' || chValue == ':';

        private static bool IsNameChar(char chValue) => char.IsLetterOrDigit(chValue) || chValue == '_' || chValue == ':' || chValue == '-' || chValue == '.';
    }
}
