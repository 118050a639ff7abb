// Replacement of the maker's WelmeLio framework (not served): written from the project's callers.
namespace WelmeLio.Core.Architecture.Task
{
    /// <summary>A piece of queued work as a processor sees it: run it on a worker thread, or cancel it.</summary>
    public interface ITaskWork
    {
        /// <summary>Runs the work to its end (or records that it was cancelled) on the calling thread.</summary>
        void Run();

        /// <summary>Asks the work to stop; work that has not started will not run.</summary>
        void Cancel();
    }
}
