/*
 * Collects a set of tag names from one or more strings whose items are separated by '|' or ','.
 * The constructor and each AddPath call add to the same set.
 */
using System;
using System.Collections.Generic;
using WelmeLio.Core.Text.Extensions;

namespace VelriTro.Engine.Navigation
{
    public class TagPath
    {
        private readonly HashSet<string>                    _setTags = new HashSet<string>();

        public TagPath() {}

        public TagPath(string strTagPath)
        {
            ParseTags(strTagPath);
        }

        public HashSet<string> Tags
        {
            get { return _setTags; }
        }

        public void AddPath(string strTagPath)
        {
            ParseTags(strTagPath);
        }

        public bool HasTags
        {
            get { return _setTags.Count > 0; }
        }

        private void ParseTags(string strTagPath)
        {
            if (string.IsNullOrEmpty(strTagPath))
                return;

            IEnumerable<string> enumTags = strTagPath.CleanSplit(new string[] { "|", "," }, " \t\r\n".ToCharArray());
            foreach (string strItem in enumTags)
            {
                string strTagName;
                // A leading '#' is optional and all leading '#' characters are removed. Example:
                // "#a,b|#a" yields {a, b}, since duplicates collapse; an item of only '#' adds
                // nothing.
                if (strItem.StartsWith("#"))
                {
                    strTagName = strItem.TrimStart('#');
                }
                else
                {
                    strTagName = strItem;
                }

                if (!string.IsNullOrEmpty(strTagName))
                {
                    _setTags.Add(strTagName);
                }
            }
        }
    }
}
