/*
 * A wide result row for the link list view. It flattens one page together with its site, note and
 * content flags, rating and open settings, an optional tag, an optional folder, icon and page
 * images, and online status. It also keeps one modification time for each joined source.
 */
using System;

using VelriTro.Storage.Contract.Constant;
using VelriTro.Storage.Contract.Interface.Common;

namespace VelriTro.Storage.Persistence.Model.View
{
    public class LinkViewConstruct : ILinkID
    {
        // Note: Property names are RECORD NAMES (NOT Link names)
        public long SiteID { get; set; }
        public string SitePath { get; set; }
        public long PageID { get; set; }
        public string PagePath { get; set; }
        /// <summary>
        /// Joined by plain string concatenation on each read, so it is not a column the query must
        /// return.
        /// </summary>
        public string FullPath => SitePath + PagePath;
        public string Name { get; set; }
        public string Description { get; set; }
        public bool HasNote { get; set; }
        public bool HasContent { get; set; }
        public int Rating { get; set; }
        public string BrowserID { get; set; }
        public LinkOpenMode OpenMode { get; set; }
        public DateTime? Expires { get; set; }
        public DateTime? LastClick { get; set; }
        public DateTime Created { get; set; }
        public DateTime Modified { get; set; }
        public DateTime? Published { get; set; }
        /// <summary>
        /// Tag and folder fields are nullable so a row can describe a page that has no tag or
        /// folder attached.
        /// </summary>
        public Guid? TagID { get; set; }
        public string TagName { get; set; }
        public int? TagColor { get; set; }
        public Guid? FolderID { get; set; }
        public Guid? FolderParentID { get; set; }
        public string FolderName { get; set; }
        public string IconImagePath { get; set; }
        public ImageOnlineState? IconImageStatus { get; set; }
        public string PageImagePath { get; set; }
        public ImageOnlineState? PageImageStatus { get; set; }
        public OnlineState? PageStatus { get; set; }
        public string ContentTypeName { get; set; }
        public DateTime? LastCheck { get; set; }
        /// <summary>
        /// Separate nullable modification times let a caller see a change in any joined record
        /// apart from the page's own Modified value.
        /// </summary>
        public DateTime? PageModified { get; set; }
        public DateTime? SiteModified { get; set; }
        public DateTime? PageOnlineModified { get; set; }
        public DateTime? SiteOnlineModified { get; set; }
        public DateTime? PageNoteModified { get; set; }
        public DateTime? OnlineContentModified { get; set; }
        public DateTime? TagModified { get; set; }
        public DateTime? FolderModified { get; set; }
        public DateTime? IconImageModified { get; set; }
        public DateTime? PageImageModified { get; set; }
    }
}
