// Replacement of the maker's WelmeLio framework (not served): written from the project's callers.
namespace WelmeLio.Core.WEB.SiteData.Model.Online
{
    /// <summary>
    /// The project's files import this namespace but use none of its types; a namespace only exists in an assembly
    /// through a type, so this internal one keeps the imports valid without adding anything callers could use.
    /// </summary>
    internal static class NamespaceAnchor
    {
    }
}
