// Replacement of the maker's WelmeLio framework (not served): written from the project's callers.
namespace WelmeLio.Core.Collections.Interfaces
{
    public interface INamedItem
    {
        string Name { get; }
    }
}
