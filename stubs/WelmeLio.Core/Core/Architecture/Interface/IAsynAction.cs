// Replacement of the maker's WelmeLio framework (not served): written from the project's callers.
using WelmeLio.Core.Architecture.AsyncWorker;

namespace WelmeLio.Core.Architecture.Interface
{
    /// <summary>A unit of background work: prepared, then executed on a worker thread; told to give up when cancelled.</summary>
    public interface IAsynAction<TParams, TResult>
    {
        /// <summary>Called on the worker thread before Execute, typically to set the message template.</summary>
        void Initialise(Monitor<TParams, TResult> monitor);

        /// <summary>Does the work, reading monitor.Parameter and setting monitor.Result.</summary>
        void Execute(Monitor<TParams, TResult> monitor);

        /// <summary>Called when the task is cancelled.</summary>
        void Abandon();
    }
}
