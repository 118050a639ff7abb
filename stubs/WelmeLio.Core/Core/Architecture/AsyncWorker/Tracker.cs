// Replacement of the maker's WelmeLio framework (not served): written from the project's callers.
using System;
using System.Threading;
using WelmeLio.Core.Architecture.AsyncWorker.ActionState;
using WelmeLio.Core.Architecture.Interface;
using WelmeLio.Core.Architecture.Logging;
using WelmeLio.Core.Architecture.Logging.Extentions;
using WelmeLio.Core.Architecture.Task;
using WelmeLio.Core.Diagnostics.Logging;

namespace WelmeLio.Core.Architecture.AsyncWorker
{
    /// <summary>The tracker of one action of type TAction: created when the task is queued, completed when it has run.</summary>
    internal sealed class Tracker<TAction, TParams, TResult> : ITracker<TResult>, ITaskWork
        where TAction : IAsynAction<TParams, TResult>, new()
    {
        private readonly object _lock = new object();
        private readonly Monitor<TParams, TResult> _monitor;
        private readonly Action<ITracker<TResult>> _actComplete;
        private readonly ManualResetEventSlim _eventDone = new ManualResetEventSlim(false);
        private TAction _action;
        private bool _bAbandoned;
        private Status _status = Status.Waiting;
        private Exception _error;

        internal Tracker(TParams parameter, Action<ITracker<TResult>> actComplete)
        {
            _monitor = new Monitor<TParams, TResult>(parameter);
            _actComplete = actComplete;
            _monitor.Touch();
        }

        public Status Status
        {
            get { lock (_lock) { return _status; } }
        }

        public bool IsCompleted()
        {
            lock (_lock)
            {
                return IsCompletedLocked();
            }
        }

        public TResult Result => _monitor.Result;

        object ITracker.Result => _monitor.Result;

        public Exception Error
        {
            get { lock (_lock) { return _error; } }
        }

        public DateTime? LastChange => _monitor.LastChange;

        public int TaskPosition => _monitor.TaskPosition;

        public int TaskSize => _monitor.TaskSize;

        public string GetStatusMessage()
        {
            Status status = Status;
            string strDefault = status switch
            {
                Status.Waiting => "Waiting",
                Status.Running => "Running",
                Status.Completed => "Completed",
                Status.Cancelled => "Cancelled",
                _ => "Failed" + (Error != null ? ": " + Error.Message : string.Empty)
            };

            // Once cancelled or failed, the task's own status text no longer says what happened.
            return _monitor.FormatMessage(strDefault, status == Status.Cancelled || status == Status.Error);
        }

        public bool IsSucessful()
        {
            return Status == Status.Completed;
        }

        public void Cancel()
        {
            TAction actionAbandon = default;
            bool bNeverRan = false;
            lock (_lock)
            {
                if (IsCompletedLocked() || _monitor.Cancelled)
                {
                    return;
                }

                _monitor.Cancel();
                if (_status == Status.Waiting)
                {
                    // Still queued: it ends now; the worker that takes it later skips it.
                    _status = Status.Cancelled;
                    bNeverRan = true;
                }
                else if (_status == Status.Running && !_bAbandoned)
                {
                    _bAbandoned = true;
                    actionAbandon = _action;
                }
            }

            if (bNeverRan)
            {
                Complete();
                return;
            }

            if (actionAbandon != null)
            {
                try
                {
                    actionAbandon.Abandon();
                }
                catch (Exception ex)
                {
                    AppLog.Output.WriteError("Abandon failed: " + ex.Message, "Background", ex);
                }
            }
        }

        public bool Wait(int intMillisecondsTimeout)
        {
            return _eventDone.Wait(intMillisecondsTimeout);
        }

        public void Wait()
        {
            _eventDone.Wait();
        }

        void ITaskWork.Run()
        {
            TAction action;
            lock (_lock)
            {
                if (IsCompletedLocked())
                {
                    return;
                }

                if (_monitor.Cancelled)
                {
                    _status = Status.Cancelled;
                    action = default;
                }
                else
                {
                    _status = Status.Running;
                    _action = new TAction();
                    action = _action;
                }
            }

            _monitor.Touch();

            if (action != null)
            {
                DebugLog.Write(typeof(TAction).Name + " started", "Background");
                Status statusEnd;
                Exception error = null;
                try
                {
                    action.Initialise(_monitor);
                    if (_monitor.Running)
                    {
                        action.Execute(_monitor);
                    }

                    statusEnd = _monitor.Running ? Status.Completed : Status.Cancelled;
                }
                catch (Exception ex)
                {
                    error = ex;
                    statusEnd = _monitor.Running ? Status.Error : Status.Cancelled;
                    AppLog.Output.WriteError(typeof(TAction).Name + " failed: " + ex.Message, "Background", ex);
                }

                DebugLog.Write(typeof(TAction).Name + " ended: " + statusEnd, "Background");
                lock (_lock)
                {
                    _status = statusEnd;
                    _error = error;
                    _action = default;
                }

                _monitor.Touch();
            }

            Complete();
        }

        void ITaskWork.Cancel()
        {
            Cancel();
        }

        /// <summary>Ends a task that never ran (its processor closed).</summary>
        internal void CompleteCancelled()
        {
            lock (_lock)
            {
                if (IsCompletedLocked())
                {
                    return;
                }

                _monitor.Cancel();
                _status = Status.Cancelled;
            }

            Complete();
        }

        private void Complete()
        {
            try
            {
                _actComplete?.Invoke(this);
            }
            catch (Exception ex)
            {
                AppLog.Output.WriteError(typeof(TAction).Name + " completion failed: " + ex.Message, "Background", ex);
            }
            finally
            {
                _eventDone.Set();
            }
        }

        private bool IsCompletedLocked()
        {
            return _status == Status.Completed || _status == Status.Cancelled || _status == Status.Error;
        }
    }
}
