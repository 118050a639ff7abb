// Replacement of the maker's WelmeLio framework (not served): written from the project's callers.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;

namespace WelmeLio.Core.WEB.Text.Parser
{
    /// <summary>
    /// Finds web addresses in plain text: with bLineIsLink each non-empty line is one address; otherwise the addresses
    /// written in the text (scheme://..., www....), with trailing punctuation and closing brackets left out.
    /// </summary>
    public class TextUrlParser
    {
        private static readonly Regex _regexURL = new Regex(@"\b(?:(?:https?|ftps?|file)://|www\.)[^\s<>""'`{}|\\^\[\]]+", RegexOptions.IgnoreCase | RegexOptions.Compiled);

        private readonly bool _bLineIsLink;

        public TextUrlParser(bool bLineIsLink)
        {
            _bLineIsLink = bLineIsLink;
        }

        public IEnumerable<string> ProcessSource(TextReader textReader, Func<bool> funcContinue)
        {
            string strLine;
            while ((strLine = textReader.ReadLine()) != null)
            {
                if (funcContinue != null && !funcContinue()) yield break;

                if (_bLineIsLink)
                {
                    string strTrimmed = strLine.Trim();
                    if (strTrimmed.Length > 0) yield return strTrimmed;
                    continue;
                }

                foreach (Match match in _regexURL.Matches(strLine))
                {
                    string strURL = TrimEnd(match.Value);
                    if (strURL.Length > 4) yield return strURL;
                }
            }
        }

        public IEnumerable<string> ProcessSource(string strText, Func<bool> funcContinue)
        {
            return ProcessSource(new StringReader(strText ?? string.Empty), funcContinue);
        }

        private static string TrimEnd(string strURL)
        {
            string strResult = strURL.TrimEnd('.', ',', ';', ':', '!', '?', '\'', '"');
            // a closing bracket belongs to the address only when it opened one
            while (strResult.EndsWith(")") && strResult.Split('(').Length < strResult.Split(')').Length)
            {
                strResult = strResult.Substring(0, strResult.Length - 1).TrimEnd('.', ',', ';', ':', '!', '?');
            }
            return strResult;
        }
    }
}
