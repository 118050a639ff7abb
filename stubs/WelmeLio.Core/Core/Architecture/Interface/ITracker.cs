// Replacement of the maker's WelmeLio framework (not served): written from the project's callers.
using System;
using WelmeLio.Core.Architecture.AsyncWorker.ActionState;

namespace WelmeLio.Core.Architecture.Interface
{
    /// <summary>The caller's handle on a background task: its state, progress and result, and a way to cancel or wait for it.</summary>
    public interface ITracker
    {
        Status Status { get; }

        /// <summary>True once the task has finished, whether it succeeded, failed or was cancelled.</summary>
        bool IsCompleted();

        /// <summary>What the task produced (null until it has succeeded).</summary>
        object Result { get; }

        /// <summary>The exception that ended the task, if it failed.</summary>
        Exception Error { get; }

        /// <summary>When the state, message or progress last changed.</summary>
        DateTime? LastChange { get; }

        int TaskPosition { get; }

        int TaskSize { get; }

        /// <summary>The task's message template with its status and position filled in.</summary>
        string GetStatusMessage();

        /// <summary>True when the task ran to its end without error and was not cancelled.</summary>
        bool IsSucessful();

        /// <summary>Asks the task to stop: a queued task never runs, a running one sees Running turn false.</summary>
        void Cancel();

        /// <summary>Blocks until the task has completed (and its completion callback has run), or the timeout passes; true when completed.</summary>
        bool Wait(int intMillisecondsTimeout);

        /// <summary>Blocks until the task has completed and its completion callback has run.</summary>
        void Wait();
    }

    /// <summary>A tracker whose result has a known type.</summary>
    public interface ITracker<TResult> : ITracker
    {
        new TResult Result { get; }
    }
}
