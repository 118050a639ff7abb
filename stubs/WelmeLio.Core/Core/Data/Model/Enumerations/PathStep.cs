// Replacement of the maker's WelmeLio framework (not served): written from the project's callers.
namespace WelmeLio.Core.Data.Model.Enumerations
{
    /// <summary>How one step down a stored tree path went.</summary>
    public enum PathStep
    {
        Found,
        Created,
        Missing
    }
}
