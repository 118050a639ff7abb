// Replacement of the maker's WelmeLio framework (not served): written from the project's callers.
using System;
using System.Collections.Generic;
using System.Threading;

namespace WelmeLio.Core.Architecture.Threading.Executor.Proxy
{
    /// <summary>A fixed number of background threads of one priority, all running the same loop; started on first need.</summary>
    public class WorkerThreads
    {
        private readonly object _lock = new object();
        private readonly List<Thread> _threads = new List<Thread>();
        private readonly ThreadStart _loop;
        private readonly string _strName;

        public WorkerThreads(int intCount, ThreadPriority priority, string strName, ThreadStart loop)
        {
            Count = Math.Max(1, intCount);
            Priority = priority;
            _strName = strName;
            _loop = loop ?? throw new ArgumentNullException(nameof(loop));
        }

        public int Count { get; }

        public ThreadPriority Priority { get; }

        /// <summary>How many of the threads have been started.</summary>
        public int Started
        {
            get { lock (_lock) { return _threads.Count; } }
        }

        /// <summary>Starts the threads not yet running.</summary>
        public void EnsureStarted()
        {
            lock (_lock)
            {
                while (_threads.Count < Count)
                {
                    Thread thread = new Thread(_loop)
                    {
                        IsBackground = true,
                        Priority = Priority,
                        Name = _strName + " worker " + (_threads.Count + 1)
                    };
                    _threads.Add(thread);
                    thread.Start();
                }
            }
        }

        /// <summary>Waits for the threads to end (their loop must be ending); false on timeout.</summary>
        public bool Join(TimeSpan timeout)
        {
            Thread[] threads;
            lock (_lock)
            {
                threads = _threads.ToArray();
            }

            DateTime dtEnd = DateTime.UtcNow + timeout;
            foreach (Thread thread in threads)
            {
                if (thread == Thread.CurrentThread)
                {
                    continue;
                }

                TimeSpan left = dtEnd - DateTime.UtcNow;
                if (left < TimeSpan.Zero || !thread.Join(left))
                {
                    return false;
                }
            }

            return true;
        }
    }
}
