/*
 * Result shape for a folder listing: identity and tree position (parent and depth), active-source
 * flag and status, the number of links in the folder, and separate modification times for the
 * folder, its active source and its links.
 */
using System;
using VelriTro.Storage.Contract.Constant;

namespace VelriTro.Storage.Persistence.Model.View
{
    public class FolderViewConstruct
    {
        public Guid ID { get; set; }
        public Guid ParentID { get; set; }
        public string Name { get; set; }
        public int Depth { get; set; }
        public bool IsActive { get; set; }
        public ActiveLocationState? SourceStatus { get; set; }
        public long LinkCount { get; set; }
        public DateTime? FolderModified { get; set; }
        public DateTime? ActiveModified { get; set; }
        public DateTime? LinkModified { get; set; }
    }
}
