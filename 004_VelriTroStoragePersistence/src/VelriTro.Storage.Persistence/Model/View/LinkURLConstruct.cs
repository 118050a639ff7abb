/*
 * The smallest ILinkID result shape: site and page IDs and paths, with FullPath joining the two
 * paths by plain concatenation.
 */
using VelriTro.Storage.Contract.Interface.Common;

namespace VelriTro.Storage.Persistence.Model.View
{
    public class LinkURLConstruct : ILinkID
    {
        public long SiteID { get; set; }
        public string SitePath { get; set; }
        public long PageID { get; set; }
        public string PagePath { get; set; }
        public string FullPath => SitePath + PagePath;
    }
}
