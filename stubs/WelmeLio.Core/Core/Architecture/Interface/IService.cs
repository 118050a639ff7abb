// Replacement of the maker's WelmeLio framework (not served): written from the project's callers.
namespace WelmeLio.Core.Architecture.Interface
{
    /// <summary>Marks an application service that the service registry hands out.</summary>
    public interface IService
    {
    }
}
