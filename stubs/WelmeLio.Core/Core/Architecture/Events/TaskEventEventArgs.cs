// Replacement of the maker's WelmeLio framework (not served): written from the project's callers.
using System;
using WelmeLio.Core.Architecture.Interface;

namespace WelmeLio.Core.Architecture.Events
{
    /// <summary>A background task started or completed: its tracker.</summary>
    public class TaskEventEventArgs : EventArgs
    {
        public TaskEventEventArgs(ITracker tracker)
        {
            Tracker = tracker;
        }

        public ITracker Tracker { get; }
    }
}
