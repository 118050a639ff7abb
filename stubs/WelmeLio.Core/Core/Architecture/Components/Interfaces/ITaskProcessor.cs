// Replacement of the maker's WelmeLio framework (not served): written from the project's callers.
using System;

namespace WelmeLio.Core.Architecture.Components.Interfaces
{
    /// <summary>Something that runs queued tasks on threads of its own.</summary>
    public interface ITaskProcessor : IDisposable
    {
        /// <summary>How many tasks are queued or running.</summary>
        int TaskCount { get; }

        /// <summary>How many worker threads it runs.</summary>
        int ThreadCount { get; }
    }
}
