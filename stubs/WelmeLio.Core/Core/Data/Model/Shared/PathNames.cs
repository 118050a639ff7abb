// Replacement of the maker's WelmeLio framework (not served): written from the project's callers.
using System;
using System.Collections.Generic;

namespace WelmeLio.Core.Data.Model.Shared
{
    /// <summary>The names of a tree path: parts separated by '/' or '\', trimmed, empty parts left out.</summary>
    public static class PathNames
    {
        private static readonly char[] s_separators = { '/', '\\' };

        public static IEnumerable<string> Split(string strPath)
        {
            if (string.IsNullOrEmpty(strPath))
            {
                yield break;
            }

            foreach (string strName in strPath.Split(s_separators, StringSplitOptions.RemoveEmptyEntries))
            {
                string strTrim = strName.Trim();
                if (strTrim.Length > 0)
                {
                    yield return strTrim;
                }
            }
        }
    }
}
