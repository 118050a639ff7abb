// Replacement of the maker's WelmeLio framework (not served): written from the project's callers.
namespace WelmeLio.Core.Architecture.AsyncWorker.ActionState
{
    /// <summary>Where a background task is in its life.</summary>
    public enum Status
    {
        Waiting,
        Running,
        Completed,
        Cancelled,
        Error
    }
}
