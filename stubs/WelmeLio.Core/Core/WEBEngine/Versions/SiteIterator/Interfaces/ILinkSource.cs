// Replacement of the maker's WelmeLio framework (not served): written from the project's callers.
namespace WelmeLio.Core.WEBEngine.Versions.SiteIterator.Interfaces
{
    /// <summary>Something that gives links: a page (or the result that read it).</summary>
    public interface ILinkSource
    {
        /// <summary>The address of the page the links were found on.</summary>
        string HostPage { get; }
    }
}
