// Replacement of the maker's WelmeLio framework (not served): written from the project's callers.
using System;
using System.Collections.Generic;
using System.Threading;
using WelmeLio.Core.Architecture.Logging;
using WelmeLio.Core.Architecture.Logging.Extentions;

namespace WelmeLio.Core.WEBEngine.Versions.InternetFetch
{
    /// <summary>
    /// The worker threads of a fetch manager: at most <see cref="RequiredThreads"/> pieces of work run at once, each on
    /// a dedicated background thread at <see cref="ThreadPriority"/>. Threads start on demand and retire when idle or surplus.
    /// </summary>
    public class FetchExecutor
    {
        private static readonly TimeSpan IdleRetire = TimeSpan.FromSeconds(30);

        [ThreadStatic]
        private static FetchExecutor _currentExecutor;

        private readonly object _lock = new object();
        private readonly Queue<Action> _pending = new Queue<Action>();
        private readonly List<Thread> _threads = new List<Thread>();
        private readonly string _strName;

        private int _iRequiredThreads = 1;
        private int _iBusy;
        private int _iIdle;
        private ThreadPriority _threadPriority = ThreadPriority.Normal;

        public FetchExecutor(string strName)
        {
            _strName = string.IsNullOrEmpty(strName) ? "Fetch worker" : strName;
        }

        /// <summary>How many pieces of work may run at once (at least one).</summary>
        public int RequiredThreads
        {
            get { lock (_lock) { return _iRequiredThreads; } }
            set
            {
                lock (_lock)
                {
                    _iRequiredThreads = Math.Max(1, value);
                    Monitor.PulseAll(_lock);
                }
            }
        }

        /// <summary>Priority of the worker threads (applied to running threads too).</summary>
        public ThreadPriority ThreadPriority
        {
            get { lock (_lock) { return _threadPriority; } }
            set
            {
                lock (_lock)
                {
                    _threadPriority = value;
                    foreach (Thread thread in _threads)
                    {
                        try
                        {
                            thread.Priority = value;
                        }
                        catch (ThreadStateException)
                        {
                            // The thread ended meanwhile.
                        }
                    }
                }
            }
        }

        /// <summary>Worker threads alive (busy or idle).</summary>
        public int Count
        {
            get { lock (_lock) { return _threads.Count; } }
        }

        /// <summary>Pieces of work running or handed over and about to run.</summary>
        public int UsedThreads
        {
            get { lock (_lock) { return _iBusy + _pending.Count; } }
        }

        /// <summary>True when another piece of work can start now.</summary>
        public bool HasFreeThread
        {
            get { lock (_lock) { return _iBusy + _pending.Count < _iRequiredThreads; } }
        }

        /// <summary>The share of <see cref="RequiredThreads"/> in use, from 0 to 1.</summary>
        public decimal PercentUsedThreads()
        {
            lock (_lock)
            {
                decimal used = _iBusy + _pending.Count;
                return Math.Min(1m, used / _iRequiredThreads);
            }
        }

        /// <summary>True on a thread of this executor.</summary>
        public bool IsWorkerThread => ReferenceEquals(_currentExecutor, this);

        /// <summary>Hands work to a worker thread; false when all threads are in use or the executor is stopped.</summary>
        public bool TryExecute(Action work)
        {
            if (work == null)
            {
                throw new ArgumentNullException(nameof(work));
            }

            lock (_lock)
            {
                if (_iBusy + _pending.Count >= _iRequiredThreads)
                {
                    return false;
                }

                _pending.Enqueue(work);

                if (_pending.Count > _iIdle && _threads.Count < _iRequiredThreads)
                {
                    StartThread();
                }

                Monitor.PulseAll(_lock);
                return true;
            }
        }

        /// <summary>Waits until no work runs; false when the timeout passed first.</summary>
        public bool WaitIdle(TimeSpan timeout)
        {
            DateTime dtEnd = DateTime.UtcNow + timeout;
            lock (_lock)
            {
                while (_iBusy + _pending.Count > 0)
                {
                    TimeSpan left = dtEnd - DateTime.UtcNow;
                    if (left <= TimeSpan.Zero)
                    {
                        return false;
                    }

                    Monitor.Wait(_lock, left);
                }
            }

            return true;
        }

        // ==================== Internals ==================== //

        private void StartThread()
        {
            Thread thread = new Thread(WorkerLoop)
            {
                IsBackground = true,
                Name = _strName,
                Priority = _threadPriority
            };

            _threads.Add(thread);
            thread.Start();
        }

        private void WorkerLoop()
        {
            _currentExecutor = this;

            try
            {
                while (true)
                {
                    Action work;

                    lock (_lock)
                    {
                        while (_pending.Count == 0)
                        {
                            if (_threads.Count > _iRequiredThreads)
                            {
                                return;
                            }

                            _iIdle++;
                            bool bSignalled = Monitor.Wait(_lock, IdleRetire);
                            _iIdle--;

                            if (!bSignalled && _pending.Count == 0)
                            {
                                return;
                            }
                        }

                        work = _pending.Dequeue();
                        _iBusy++;
                    }

                    try
                    {
                        work();
                    }
                    catch (Exception ex)
                    {
                        AppLog.Output.WriteError("Fetch worker: " + ex.Message, "Internet Fetch", ex);
                    }
                    finally
                    {
                        lock (_lock)
                        {
                            _iBusy--;
                            Monitor.PulseAll(_lock);
                        }
                    }
                }
            }
            finally
            {
                lock (_lock)
                {
                    _threads.Remove(Thread.CurrentThread);
                    Monitor.PulseAll(_lock);
                }

                _currentExecutor = null;
            }
        }
    }
}
