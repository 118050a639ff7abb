/*
 * Orders browser entries for display by Name, then by Identity, both ordinal and ignoring case.
 */
using System;
using System.Collections.Generic;

namespace VelriTro.Engine.Browser
{
    public class BrowserEntrySortComparer : IComparer<BrowserEntry>
    {
        public BrowserEntrySortComparer()
        {
        }

        /// <summary>
        /// Path is not compared, so entries that differ only in Path tie here even though
        /// BrowserEntry.Equals tells them apart.
        /// </summary>
        public int Compare(BrowserEntry x, BrowserEntry y)
        {
            int iResult = string.Compare(x.Name, y.Name, StringComparison.OrdinalIgnoreCase);
            if (iResult == 0)
            {
                iResult = string.Compare(x.Identity, y.Identity, StringComparison.OrdinalIgnoreCase);
            }

            return iResult;
        }
    }
}
