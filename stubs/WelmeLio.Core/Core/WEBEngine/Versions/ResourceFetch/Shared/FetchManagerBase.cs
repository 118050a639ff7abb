// Replacement of the maker's WelmeLio framework (not served): written from the project's callers.
using System;
using System.Threading;
using WelmeLio.Core.WEB.Common.MIMETypes;
using WelmeLio.Core.Architecture.Logging;
using WelmeLio.Core.Architecture.Logging.Extentions;
using WelmeLio.Core.WEBEngine.Versions.InternetFetch;
using WelmeLio.Core.WEBEngine.Versions.InternetFetch.Interface;
using WelmeLio.Core.WEBEngine.Versions.InternetFetch.Result.Shared;

namespace WelmeLio.Core.WEBEngine.Versions.ResourceFetch.Shared
{
    /// <summary>
    /// A manager thread that hands queued fetches (<see cref="Task_List"/>) to the worker threads of <see cref="Executor"/>,
    /// where each runs through <see cref="InternetFetchEngine"/> and the result factory. When nothing is queued the manager
    /// calls <see cref="OnIdle"/> and sleeps the milliseconds it returns (or until <see cref="Thread_Wake"/>); with
    /// <see cref="AutoStop"/> it ends once nothing is queued or running.
    /// </summary>
    public abstract class FetchManagerBase : IDisposable
    {
        private static readonly TimeSpan StopWait = TimeSpan.FromSeconds(8);

        [ThreadStatic]
        private static FetchManagerBase _managerOnThread;

        private readonly object _syncObject = new object();
        private readonly AutoResetEvent _wake = new AutoResetEvent(false);
        private readonly FetchTaskList _taskList = new FetchTaskList();
        private readonly FetchExecutor _executor;
        private readonly InternetFetchEngine _engine = new InternetFetchEngine();
        private readonly IResultFactory _resultFactory;

        private RunState _run;
        private bool _bAutoStop = true;
        private int _iTasksExecuted;
        private bool _bDisposed;

        protected FetchManagerBase(IResultFactory resultFactory, MIMETypeFileMap mimeTypes)
        {
            _resultFactory = resultFactory ?? throw new ArgumentNullException(nameof(resultFactory));
            _engine.MIMETypes = mimeTypes ?? MIMETypeFileMap.CreateDefault();
            _executor = new FetchExecutor(GetType().Name);
        }

        /// <summary>Raised on the manager thread when it has ended.</summary>
        public event EventHandler ThreadStopped;

        /// <summary>Lock for the manager's state (derived classes use it for theirs too).</summary>
        protected object SyncObject => _syncObject;

        /// <summary>The worker threads.</summary>
        public FetchExecutor Executor => _executor;

        /// <summary>The request engine (timeout, redirects).</summary>
        public InternetFetchEngine Engine => _engine;

        /// <summary>The application's file-name to content-type map (may be null), also used for answers without a content type.</summary>
        public MIMETypeFileMap MIMETypes => _engine.MIMETypes;

        /// <summary>Chooses the result class of each fetch.</summary>
        public IResultFactory ResultFactory => _resultFactory;

        /// <summary>The fetches waiting for a worker.</summary>
        protected FetchTaskList Task_List => _taskList;

        /// <summary>End the manager thread when nothing is queued or running (true by default).</summary>
        public bool AutoStop
        {
            get { lock (_syncObject) { return _bAutoStop; } }
            set { lock (_syncObject) { _bAutoStop = value; } }
        }

        /// <summary>True while the manager thread runs (and has not been asked to stop).</summary>
        public bool Running
        {
            get { lock (_syncObject) { return _run != null && !_run.Exiting; } }
        }

        /// <summary>True while the manager thread runs or fetches are still running.</summary>
        public bool IsRunning()
        {
            return Running || _executor.UsedThreads > 0;
        }

        /// <summary>Fetches waiting.</summary>
        public int TasksQueued => _taskList.Count;

        /// <summary>Fetches run to their end (since the manager was created, or since a derived class reset the count).</summary>
        public int TasksExecuted => Volatile.Read(ref _iTasksExecuted);

        /// <summary>Starts <see cref="TasksExecuted"/> again from zero.</summary>
        private protected void ResetTasksExecuted()
        {
            Interlocked.Exchange(ref _iTasksExecuted, 0);
        }

        // ==================== Thread control ==================== //

        /// <summary>Starts the manager thread (no effect while it runs).</summary>
        public void Thread_Start()
        {
            RunState previous;
            RunState run;

            lock (_syncObject)
            {
                if (_bDisposed)
                {
                    throw new ObjectDisposedException(GetType().Name);
                }

                if (_run != null && !_run.Exiting)
                {
                    return;
                }

                previous = _run;
                run = new RunState();
                _run = run;
            }

            // Let a thread that is ending finish its epilogue first (not from its own threads: that would wait on itself).
            if (previous?.Thread != null && !IsOwnThread())
            {
                previous.Thread.Join(StopWait);
            }

            run.Thread = new Thread(() => ThreadLoop(run))
            {
                IsBackground = true,
                Name = GetType().Name
            };
            run.Thread.Start();
        }

        /// <summary>Stops the manager thread: running fetches are cancelled; queued ones stay for the next start.</summary>
        public void Thread_Stop()
        {
            RunState run;

            lock (_syncObject)
            {
                run = _run;
                if (run == null)
                {
                    return;
                }

                run.Exiting = true;
            }

            run.Cancellation.Cancel();
            _wake.Set();

            if (!IsOwnThread() && run.Thread != null)
            {
                run.Thread.Join(StopWait);
            }
        }

        /// <summary>Wakes the manager thread from its idle sleep.</summary>
        public void Thread_Wake()
        {
            _wake.Set();
        }

        // ==================== Overridables ==================== //

        /// <summary>On the manager thread, before it starts handing out fetches.</summary>
        protected virtual void OnCallerStarting()
        {
        }

        /// <summary>On the manager thread, once it stops handing out fetches.</summary>
        protected virtual void OnCallerStopping()
        {
        }

        /// <summary>On the manager thread when nothing is queued: returns how many milliseconds to sleep.</summary>
        protected virtual int OnIdle()
        {
            return 5;
        }

        /// <summary>On a worker thread, before the fetch is sent.</summary>
        protected virtual void OnTaskStarting(ISiteFetchTask task)
        {
        }

        /// <summary>On a worker thread, after the result completed (before the tracker's callback).</summary>
        protected virtual void OnTaskComplete(ISiteFetchTask task)
        {
        }

        /// <summary>On the manager thread when it has ended; <paramref name="bIntended"/> is false when it ended on an error.</summary>
        protected virtual void OnThreadStopped(bool bIntended)
        {
            ThreadStopped?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>An exception escaped the manager loop or a fetch.</summary>
        protected virtual void OnThreadError(Exception expError)
        {
            AppLog.Output.WriteError($"{GetType().Name}: {expError.Message}", "Internet Fetch", expError);
        }

        // ==================== Queue ==================== //

        /// <summary>Queues a fetch and wakes the manager thread (which must be started for it to run).</summary>
        protected void QueueTask(SiteFetchTask task, bool bFirst)
        {
            if (bFirst)
            {
                _taskList.AddFirst(task);
            }
            else
            {
                _taskList.Add(task);
            }

            _wake.Set();
        }

        // ==================== Manager thread ==================== //

        private void ThreadLoop(RunState run)
        {
            bool bIntended = true;
            _managerOnThread = this;

            try
            {
                OnCallerStarting();

                while (!run.Cancellation.IsCancellationRequested)
                {
                    while (_executor.HasFreeThread && _taskList.TryTake(out SiteFetchTask task))
                    {
                        if (!_executor.TryExecute(() => RunTask(task, run)))
                        {
                            _taskList.AddFirst(task);
                            break;
                        }
                    }

                    if (run.Cancellation.IsCancellationRequested)
                    {
                        break;
                    }

                    int iWait = 250;
                    if (_taskList.Count == 0)
                    {
                        lock (_syncObject)
                        {
                            if (_bAutoStop && _taskList.Count == 0 && _executor.UsedThreads == 0)
                            {
                                run.Exiting = true;
                                break;
                            }
                        }

                        iWait = OnIdle();

                        if (_taskList.Count > 0 && _executor.HasFreeThread)
                        {
                            continue;
                        }
                    }

                    _wake.WaitOne(Math.Max(1, iWait));
                }
            }
            catch (Exception ex)
            {
                bIntended = false;
                OnThreadError(ex);
            }
            finally
            {
                lock (_syncObject)
                {
                    run.Exiting = true;
                }

                if (run.Cancellation.IsCancellationRequested)
                {
                    // Cancelled fetches end quickly; let them complete before reporting the stop.
                    _executor.WaitIdle(StopWait);
                }

                try
                {
                    OnCallerStopping();
                }
                catch (Exception ex)
                {
                    OnThreadError(ex);
                }

                lock (_syncObject)
                {
                    if (ReferenceEquals(_run, run))
                    {
                        _run = null;
                    }
                }

                try
                {
                    OnThreadStopped(bIntended);
                }
                catch (Exception ex)
                {
                    OnThreadError(ex);
                }

                _managerOnThread = null;
            }
        }

        private void RunTask(SiteFetchTask task, RunState run)
        {
            _managerOnThread = this;

            if (run.Cancellation.IsCancellationRequested)
            {
                // Handed out just as the manager stopped: keep it for the next start.
                _taskList.AddFirst(task);
                return;
            }

            if (!task.BeginRun())
            {
                task.Complete();
                _wake.Set();
                return;
            }

            try
            {
                OnTaskStarting(task);

                ResultBase result;
                using (CancellationTokenSource cancellation = CancellationTokenSource.CreateLinkedTokenSource(run.Cancellation.Token, task.Cancellation))
                {
                    result = _engine.Execute(task.TaskUrl, task.Accept, task.Params, task.Verb, _resultFactory, task.EnableLogging, cancellation.Token);
                }

                task.SetResult(result);
                Interlocked.Increment(ref _iTasksExecuted);

                OnTaskComplete(task);
                task.Complete();
            }
            catch (Exception ex)
            {
                OnThreadError(ex);
                task.Complete(ex);
            }
            finally
            {
                _wake.Set();
            }
        }

        private bool IsOwnThread()
        {
            return ReferenceEquals(_managerOnThread, this);
        }

        // ==================== Disposal ==================== //

        /// <summary>Stops the manager thread and cancels the fetches still queued.</summary>
        protected virtual void DisposeObject(bool bDisposing)
        {
            if (bDisposing)
            {
                Thread_Stop();
                _taskList.Clear();
            }
        }

        public void Dispose()
        {
            lock (_syncObject)
            {
                if (_bDisposed)
                {
                    return;
                }
            }

            DisposeObject(true);

            lock (_syncObject)
            {
                _bDisposed = true;
            }

            GC.SuppressFinalize(this);
        }

        private sealed class RunState
        {
            public readonly CancellationTokenSource Cancellation = new CancellationTokenSource();

            public Thread Thread;

            public bool Exiting;
        }
    }
}
