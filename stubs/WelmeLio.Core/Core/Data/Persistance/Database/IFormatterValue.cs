// Replacement of the maker's WelmeLio framework (not served): written from the project's callers.
namespace WelmeLio.Core.Data.Persistance.Database
{
    /// <summary>Formats values for use in a database's queries.</summary>
    public interface IFormatterValue
    {
        /// <summary>A LIKE pattern for a search text: anywhere in the value when contains is true, else at its start.</summary>
        string ToQueryParameter(string text, bool contains);
    }
}
