/*
 * A flat view of a link for opening it: site and page IDs and paths, plus a browser ID and an open
 * mode, all held in plain auto-properties that raise no change notification. FullPath joins the
 * site path and the page path.
 */
using VelriTro.Storage.Contract.Constant;
using VelriTro.Storage.Contract.Interface.Common;

namespace VelriTro.Storage.Contract.Model.View
{
    public class LinkBrowse : ILinkID
    {
        // Properties

        public long SiteID { get; set; }

        public string SitePath { get; set; }

        public long PageID { get; set; }

        public string PagePath { get; set; }

        public string FullPath
        {
            get { return SitePath + PagePath; }
        }

        public string BrowserID { get; set; }

        public LinkOpenMode OpenMode { get; set; }
    }
}
