// Replacement of the maker's WelmeLio framework (not served): written from the project's callers.
using System;

namespace WelmeLio.Core.Data.Model.Common
{
    /// <summary>What a delta read has seen: the newest modification date read so far.</summary>
    public class DeltaRecord
    {
        public DeltaRecord(DeltaMonitor monitor)
        {
            LastModified = monitor?.LastModified;
        }

        public DateTime? LastModified { get; }
    }

    /// <summary>Follows one delta read: starts from a record, and keeps the newest date of the rows it reads.</summary>
    public class DeltaMonitor
    {
        public DeltaMonitor(DeltaRecord record)
        {
            LastModified = record?.LastModified;
        }

        public DateTime? LastModified { get; private set; }

        public void CheckModified(DateTime? dateModified)
        {
            if (dateModified.HasValue && (!LastModified.HasValue || dateModified.Value > LastModified.Value))
            {
                LastModified = dateModified;
            }
        }
    }
}
