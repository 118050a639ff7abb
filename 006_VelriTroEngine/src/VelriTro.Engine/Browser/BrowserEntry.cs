/*
 * Describes one browser entry as a set of strings and gives it an identity-based ordering: entries
 * sort and compare equal by Identity, then by Path, both ignoring case.
 */
using System;

namespace VelriTro.Engine.Browser
{
    public class BrowserEntry : IComparable<BrowserEntry>, IEquatable<BrowserEntry>
    {
        /// <summary>
        /// All text properties start as empty strings rather than null.
        /// </summary>
        public BrowserEntry()
        {
            Identity = string.Empty;
            Name = string.Empty;
            Path = string.Empty;
            IconPath = string.Empty;
            Version = string.Empty;
        }
        public string Identity { get; set; }
        public string Name { get; set; }
        public string Path { get; set; }
        public string IconPath { get; set; }
        public string Version { get; set; }

        /// <summary>
        /// Comparison is ordinal and ignores case, so identities "abc" and "ABC" tie and Path
        /// decides.
        /// </summary>
        public int CompareTo(BrowserEntry other)
        {
            int iResult = string.Compare(Identity, other.Identity, StringComparison.OrdinalIgnoreCase);
            if(iResult== 0)
            {
                iResult = string.Compare(Path, other.Path, StringComparison.OrdinalIgnoreCase);
            }

            return iResult;
        }

        /// <summary>
        /// Two entries are equal when Identity and Path match ignoring case; Name, IconPath and
        /// Version play no part.
        /// </summary>
        public bool Equals(BrowserEntry other)
        {
            return CompareTo(other) == 0;
        }
    }
}
