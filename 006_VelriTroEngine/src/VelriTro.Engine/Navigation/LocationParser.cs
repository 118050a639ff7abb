/*
 * Parses a location string of '|'-separated segments into tags, folder paths, open types and a
 * special marker, and can write each group back in the same syntax. A segment starting with '#' is
 * a tag; '{...}' marks a special folder, of which only "CON" is kept; '[...]' names an OpenType;
 * anything else is a folder path. Each set stays null until its first entry. The Have methods and
 * Content then classify the result, with folders and tags taking priority over open types and the
 * marker.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using WelmeLio.Core.Text.Extensions;
using VelriTro.Storage.Contract.Interface.Storage;

namespace VelriTro.Engine.Navigation
{
    public class LocationParser
    {
        /// <summary>
        /// Null until the parser adds an item, so the public properties can return null; test with
        /// the Have methods first.
        /// </summary>
        private HashSet<string>                             _setTags;
        private HashSet<string>                             _setFolderPaths;
        private HashSet<OpenType>                           _setOpenTypes;
        private string                                      _specialFolder;

        public LocationParser(string strLocation)
        {
            ParseLocation(strLocation);
        }

        public HashSet<string> Tags
        {
            get { return _setTags; }
        }

        public HashSet<string> FolderPaths
        {
            get { return _setFolderPaths; }
        }

        public HashSet<OpenType> OpenTypes
        {
            get { return _setOpenTypes; }
        }

        public string SpecialFolder
        {
            get { return _specialFolder; }
        }

        public ViewType Content
        {
            get
            {
                // Folders and tags together give Group, then folders alone give Folder and tags
                // alone give Tags; open types and the construct marker count only when there are
                // neither folders nor tags.
                if (this.HaveFolders() && this.HaveTags())
                    return ViewType.Group;
                else
                if (this.HaveFolders())
                    return ViewType.Folder;
                else
                if (this.HaveTags())
                    return ViewType.Tags;
                if (this.HaveOpenTypes())
                    return ViewType.Open;
                else
                if (this.HaveConstruct())
                    return ViewType.Construct;
                else
                    return ViewType.Unknown;
            }
        }

        public string MakeFoldersLocation()
        {
            if (!this.HaveFolders())
                return string.Empty;

            StringBuilder sbr = new StringBuilder();
            // Segments are joined with '|' in set enumeration order, which need not match parse
            // order; the result parses back to the same set.
            foreach (string strPath in _setFolderPaths)
            {
                if (sbr.Length > 0)
                    sbr.Append('|');

                sbr.Append(strPath);
            }

            return sbr.ToString();
        }

        public string MakeTagsLocation()
        {
            if (!this.HaveTags())
                return string.Empty;

            StringBuilder sbr = new StringBuilder();
            foreach (string strTag in _setTags)
            {
                if (sbr.Length > 0)
                    sbr.Append('|');

                sbr.Append('#');
                sbr.Append(strTag);
            }

            return sbr.ToString();
        }

        public string MakeOpenTypesLocation()
        {
            if (!this.HaveOpenTypes())
                return string.Empty;

            StringBuilder sbr = new StringBuilder();
            foreach (OpenType openType in _setOpenTypes)
            {
                if (sbr.Length > 0)
                    sbr.Append('|');

                sbr.Append('[');
                // Writes the enum member name; parsing is case-insensitive, so the segment reads
                // back as the same value.
                sbr.Append(openType);
                sbr.Append(']');
            }

            return sbr.ToString();
        }

        public string MakeSpecialFolderLocation()
        {
            if (!this.HaveSpecialFolder())
                return string.Empty;

            StringBuilder sbr = new StringBuilder();
            sbr.Append('{');
            sbr.Append(_specialFolder);
            sbr.Append('}');

            return sbr.ToString();
        }

        public bool HaveTags()
        {
            return _setTags != null && _setTags.Count > 0;
        }

        public bool HaveFolders()
        {
            return _setFolderPaths != null && _setFolderPaths.Count > 0;
        }

        public bool HaveOpenTypes()
        {
            return _setOpenTypes != null && _setOpenTypes.Count > 0;
        }

        public bool HaveSpecialFolder()
        {
            return !string.IsNullOrEmpty(_specialFolder);
        }

        public bool HaveConstruct()
        {
            // The parser only ever stores "CON", so for parsed input this matches
            // HaveSpecialFolder.
            return !string.IsNullOrEmpty(_specialFolder) && _specialFolder == "CON";
        }

        private void ParseLocation(string strLocation)
        {
            if (string.IsNullOrEmpty(strLocation))
                return;

            // Example: "#a|/Docs/|{CON}" yields tag "a", folder "Docs" and special folder "CON".
            IList<string> lstParts = new List<string>(strLocation.CleanSplit(new string[] { "|" }, " \t\r\n".ToCharArray()));
            foreach (string strPart in lstParts)
            {
                if (strPart.StartsWith("#"))
                {
                    // TrimStart removes every leading '#', so "##a" becomes tag "a", and a bare
                    // "#" leaves nothing and is ignored.
                    string strTag = strPart.TrimStart('#');
                    if (!string.IsNullOrEmpty(strTag))
                    {
                        CheckTags();
                        _setTags.Add(strTag);
                    }
                }
                else
                if (strPart.StartsWith("{") && strPart.EndsWith("}"))
                {
                    // Trim strips all braces from both ends; any marker other than "CON" is
                    // dropped without notice.
                    string strSpecial = strPart.Trim('{', '}');
                    if (strSpecial == "CON")
                    {
                        _specialFolder = strSpecial;
                    }
                }
                else
                if (strPart.StartsWith("[") && strPart.EndsWith("]"))
                {
                    OpenType openType;
                    // A name that is not an OpenType member is ignored.
                    if (Enum.TryParse<OpenType>(strPart.Trim('[', ']'), true, out openType))
                    {
                        CheckOpenTypes();
                        _setOpenTypes.Add(openType);
                    }
                }
                else
                {
                    // Leading and trailing slashes of either kind are removed, so "/Docs/" and
                    // "Docs" become one entry; a segment of only slashes is ignored.
                    string strPath = strPart.Trim('\\', '/');
                    if (!string.IsNullOrEmpty(strPath))
                    {
                        CheckFolders();
                        _setFolderPaths.Add(strPath);
                    }
                }
            }
        }

        private void CheckTags()
        {
            if (_setTags == null)
                _setTags = new HashSet<string>();
        }

        private void CheckFolders()
        {
            if (_setFolderPaths == null)
                _setFolderPaths = new HashSet<string>();
        }

        private void CheckOpenTypes()
        {
            if (_setOpenTypes == null)
                _setOpenTypes = new HashSet<OpenType>();
        }
    }
}
