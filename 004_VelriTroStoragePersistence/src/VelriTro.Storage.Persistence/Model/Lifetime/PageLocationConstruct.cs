/*
 * Pairs a location GUID with a page number, describing one page placed at one location.
 */
using System;

namespace VelriTro.Storage.Persistence.Model.Lifetime
{
    public class PageLocationConstruct
    {
        public Guid LocationID { get; set; }
        public long PageID { get; set; }
    }
}
