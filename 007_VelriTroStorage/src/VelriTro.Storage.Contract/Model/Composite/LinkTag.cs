/*
 * Pairs a tag ID with a page count as a plain settable data holder.
 */
using System;
namespace VelriTro.Storage.Contract.Model.Composite {
    public class LinkTag {
        public Guid TagID { get; set; }
        public int PageCount { get; set; }
    }
}
