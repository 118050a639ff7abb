// Replacement of the maker's WelmeLio framework (not served): written from the project's callers.
namespace WelmeLio.Core.WEBEngine.Versions.SiteIterator.Extras
{
    /// <summary>A link found on a page: its absolute address, its text, and where it was found.</summary>
    public class WebLink
    {
        public WebLink(string strPageUrl, string strLinkName, string strHostPage, bool bResource)
        {
            PageUrl = strPageUrl ?? string.Empty;
            LinkName = strLinkName ?? string.Empty;
            HostPage = strHostPage;
            IsResource = bResource;
        }

        /// <summary>The absolute address the link leads to (without fragment).</summary>
        public string PageUrl { get; }

        /// <summary>The link's text (or title), empty when it has none.</summary>
        public string LinkName { get; }

        /// <summary>The page the link was found on (null for the start page).</summary>
        public string HostPage { get; }

        /// <summary>True for resources a page uses (images, scripts, style sheets), false for links to pages.</summary>
        public bool IsResource { get; }

        public override string ToString()
        {
            return PageUrl;
        }
    }
}
