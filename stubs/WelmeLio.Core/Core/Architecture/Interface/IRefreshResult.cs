// Replacement of the maker's WelmeLio framework (not served): written from the project's callers.
namespace WelmeLio.Core.Architecture.Interface
{
    /// <summary>Marks a task result after which the total item count has to be read again.</summary>
    public interface IRefreshResultCount
    {
    }

    /// <summary>Marks a task result after which the background checks should look for new work.</summary>
    public interface IRefreshResultCheck
    {
    }
}
