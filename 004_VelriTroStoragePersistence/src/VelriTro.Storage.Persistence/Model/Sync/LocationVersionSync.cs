/*
 * Plain data holder that pairs a location's ID and name with the minimum, maximum and count of its
 * page IDs and, optionally, of its page versions.
 */
using System;

namespace VelriTro.Storage.Persistence.Model.Sync
{
    public class LocationVersionSync 
    {
        public Guid LocationID { get; set; }

        public String Name { get; set; }

        public Int64 PageIDMax { get; set; }
        public Int64 PageIDCount { get; set; }
        public Int64 PageIDMin { get; set; }

        public UInt64? PageVersionMin { get; set; }
        public UInt64? PageVersionCount { get; set; }
        public UInt64? PageVersionMax { get; set; }

    }
}
