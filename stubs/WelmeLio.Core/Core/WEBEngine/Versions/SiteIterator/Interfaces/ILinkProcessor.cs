// Replacement of the maker's WelmeLio framework (not served): written from the project's callers.
using WelmeLio.Core.WEBEngine.Versions.SiteIterator.Extras;

namespace WelmeLio.Core.WEBEngine.Versions.SiteIterator.Interfaces
{
    /// <summary>Receives the links found on pages (the site iterator follows them).</summary>
    public interface ILinkProcessor
    {
        /// <summary>A link found on <paramref name="linkSource"/>'s page, already made absolute.</summary>
        void ProcessLink(ILinkSource linkSource, WebLink webLink);
    }
}
