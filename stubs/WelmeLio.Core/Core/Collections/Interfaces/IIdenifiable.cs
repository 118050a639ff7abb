// Replacement of the maker's WelmeLio framework (not served): written from the project's callers.
namespace WelmeLio.Core.Collections.Interfaces
{
    /// <summary>An item known by a key.</summary>
    public interface IIdenifiable<TKey>
    {
        TKey ID { get; }
    }
}
