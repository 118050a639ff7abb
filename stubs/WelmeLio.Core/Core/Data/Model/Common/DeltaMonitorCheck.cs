// Replacement of the maker's WelmeLio framework (not served): written from the project's callers.
using System;
using System.Collections.Generic;

namespace WelmeLio.Core.Data.Model.Common
{
    /// <summary>Feeds several modification dates of one row to a delta monitor.</summary>
    public static class DeltaMonitorCheck
    {
        public static void CheckModified(this DeltaMonitor monitor, IEnumerable<DateTime?> datesModified)
        {
            if (datesModified == null)
                return;

            foreach (DateTime? dateModified in datesModified)
            {
                monitor.CheckModified(dateModified);
            }
        }
    }
}
