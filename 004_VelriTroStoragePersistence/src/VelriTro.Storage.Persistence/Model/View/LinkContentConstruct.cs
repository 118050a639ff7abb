/*
 * Result shape for a link's stored content: site and page identity, local and online paths, a
 * name, the HTML held as raw bytes, and its modification time.
 */
using System;

using VelriTro.Storage.Contract.Interface.Common;

namespace VelriTro.Storage.Persistence.Model.View
{
    public class LinkContentConstruct : ILinkID
    {
        public long SiteID { get; set; }
        public string SitePath { get; set; }
        public long PageID { get; set; }
        public string PagePath { get; set; }
        /// <summary>
        /// Built by plain concatenation on each read, e.g. "ab" + "/cd" gives "ab/cd"; a null part
        /// counts as an empty string.
        /// </summary>
        public string FullPath => SitePath + PagePath;
        public string OnlineSitePath { get; set; }
        public string OnlinePagePath { get; set; }
        public string Name { get; set; }
        public byte[] ContentHTML { get; set; }
        public DateTime DateModified { get; set; }
    }
}
