/*
 * Carries what is needed to open a link: the site and page IDs and paths, plus a browser ID and an
 * open mode.
 */
using VelriTro.Storage.Contract.Constant;

namespace VelriTro.Storage.Persistence.Model.View
{
    public class LinkBrowseConstruct
    {
        public long SiteID { get; set; }
        public string SitePath { get; set; }
        public long PageID { get; set; }
        public string PagePath { get; set; }
        public string BrowserID { get; set; }
        public LinkOpenMode OpenMode { get; set; }
    }
}
