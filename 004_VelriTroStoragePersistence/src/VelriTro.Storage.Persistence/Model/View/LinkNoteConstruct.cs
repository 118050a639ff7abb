/*
 * Result shape for a link's note: site and page identity and paths, a name, the note text, a
 * separate byte-array note field and an optional modification time.
 */
using System;

using VelriTro.Storage.Contract.Interface.Common;

namespace VelriTro.Storage.Persistence.Model.View
{
    public class LinkNoteConstruct : ILinkID
    {
        public long SiteID { get; set; }
        public string SitePath { get; set; }
        public long PageID { get; set; }
        public string PagePath { get; set; }
        /// <summary>
        /// Computed from the two paths on each read and not stored.
        /// </summary>
        public string FullPath => SitePath + PagePath;
        public string Name { get; set; }
        public string Note { get; set; }
        public byte[] NoteSecret { get; set; }
        public DateTime? DateModified { get; set; }
    }
}
