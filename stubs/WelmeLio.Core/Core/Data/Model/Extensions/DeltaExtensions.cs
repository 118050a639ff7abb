// Replacement of the maker's WelmeLio framework (not served): written from the project's callers.
using System;
using WelmeLio.Core.Data.Model.Common;
using WelmeLio.Core.Data.Model.ModelDTO.Composite;

namespace WelmeLio.Core.Data.Model.Extensions
{
    /// <summary>Checks on delta monitors and change slips.</summary>
    public static class DeltaExtensions
    {
        /// <summary>True when there is no monitor or it has not seen any modification yet (a full read is needed).</summary>
        public static bool IsNullOrEmpty(this DeltaMonitor monitor)
        {
            return monitor == null || !monitor.LastModified.HasValue;
        }

        /// <summary>A number that grows with each change: the ticks of the newer of the two dates, or null when there is none.</summary>
        public static long? GetCheck(this ChangeDTOC change)
        {
            if (change == null)
                return null;

            DateTime? newest = change.LastModified;
            if (change.LastDeleted.HasValue && (!newest.HasValue || change.LastDeleted.Value > newest.Value))
                newest = change.LastDeleted;

            return newest?.Ticks;
        }
    }
}
