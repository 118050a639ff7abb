// Replacement of the maker's WelmeLio framework (not served): written from the project's callers.
namespace WelmeLio.ApplicationCore.WPF.Interfaces
{
    /// <summary>The application's service for its looks; each program supplies its own.</summary>
    public interface IAppVisualService
    {
    }
}
