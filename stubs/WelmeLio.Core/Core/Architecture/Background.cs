// Replacement of the maker's WelmeLio framework (not served): written from the project's callers.
using System;
using System.Collections.Generic;
using System.Threading;
using WelmeLio.Core.Architecture.AsyncWorker;
using WelmeLio.Core.Architecture.Components.Interfaces;
using WelmeLio.Core.Architecture.Events;
using WelmeLio.Core.Architecture.Interface;
using WelmeLio.Core.Architecture.Logging;
using WelmeLio.Core.Architecture.Queue;
using WelmeLio.Core.Architecture.Task;
using WelmeLio.Core.Architecture.Threading.Executor.Proxy;

namespace WelmeLio.Core.Architecture
{
    /// <summary>
    /// A processor of background actions: its own worker threads take queued actions in order and run them
    /// (Initialise, then Execute), then call back the caller with the action's tracker.
    /// </summary>
    public class Background : ITaskProcessor
    {
        /// <summary>Worker threads of a processor created without a count.</summary>
        public const int DefaultThreads = 2;

        private static readonly Lazy<Background> s_messenger = new Lazy<Background>(
            () => new Background(ThreadPriority.Normal, DefaultThreads, "Messenger"), LazyThreadSafetyMode.ExecutionAndPublication);

        private readonly object _lock = new object();
        private readonly WorkQueue<ITaskWork> _queue = new WorkQueue<ITaskWork>();
        private readonly HashSet<ITaskWork> _pending = new HashSet<ITaskWork>();
        private readonly WorkerThreads _threads;
        private bool _bDisposed;

        private Background(ThreadPriority priority, int intThreads, string strName)
        {
            _threads = new WorkerThreads(intThreads, priority, strName, WorkLoop);
        }

        /// <summary>A worker thread takes up a task (raised on that thread).</summary>
        public event Action<Background, TaskEventEventArgs> TaskStarting;

        /// <summary>A task has completed, run or not, after its completion callback (raised on the thread that completed it).</summary>
        public event Action<Background, TaskEventEventArgs> TaskComplete;

        /// <summary>The shared processor for short tasks that belong to no document.</summary>
        public static Background Messenger => s_messenger.Value;

        /// <summary>A processor of its own, with threads of the given priority; a null count takes DefaultThreads.</summary>
        public static Background CreatePrivate(ThreadPriority priority, int? intThreads)
        {
            return new Background(priority, intThreads ?? DefaultThreads, "Background");
        }

        public int ThreadCount => _threads.Count;

        /// <summary>How many tasks are queued or running.</summary>
        public int TaskCount
        {
            get { lock (_lock) { return _pending.Count; } }
        }

        /// <summary>
        /// Queues a new TAction with the given parameter; onComplete (may be null) is called on the worker thread
        /// with the tracker once the action has ended, whether it succeeded, failed or was cancelled.
        /// </summary>
        public ITracker<TResult> Start<TAction, TParams, TResult>(TParams parameter, Action<ITracker<TResult>> onComplete)
            where TAction : IAsynAction<TParams, TResult>, new()
        {
            Tracker<TAction, TParams, TResult> tracker = null;
            tracker = new Tracker<TAction, TParams, TResult>(parameter, t =>
            {
                lock (_lock)
                {
                    _pending.Remove(tracker);
                }

                onComplete?.Invoke(t);
                TaskComplete?.Invoke(this, new TaskEventEventArgs(t));
            });

            lock (_lock)
            {
                if (_bDisposed)
                {
                    throw new ObjectDisposedException(GetType().FullName);
                }

                _threads.EnsureStarted();
                _pending.Add(tracker);
                _queue.Enqueue(tracker);
            }

            return tracker;
        }

        /// <summary>Cancels every queued or running task; queued ones are completed as cancelled and the threads end.</summary>
        public void Dispose()
        {
            ITaskWork[] pending;
            lock (_lock)
            {
                if (_bDisposed)
                {
                    return;
                }

                _bDisposed = true;
                pending = new ITaskWork[_pending.Count];
                _pending.CopyTo(pending);
                _queue.Close();
            }

            foreach (ITaskWork item in pending)
            {
                item.Cancel();
            }

            GC.SuppressFinalize(this);
        }

        private void WorkLoop()
        {
            while (_queue.TryDequeue(out ITaskWork item))
            {
                if (item is ITracker tracker && !tracker.IsCompleted())
                {
                    try
                    {
                        TaskStarting?.Invoke(this, new TaskEventEventArgs(tracker));
                    }
                    catch (Exception ex)
                    {
                        AppLog.Output.WriteError("Task start handler failed: " + ex.Message, ex);
                    }
                }

                item.Run();
            }
        }
    }
}
