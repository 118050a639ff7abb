// Replacement of the maker's WelmeLio framework (not served): written from the project's callers.
using System;
using System.Threading;
using WelmeLio.Core.Architecture.AsyncWorker.ActionState;
using WelmeLio.Core.Architecture.Logging;
using WelmeLio.Core.Architecture.Logging.Extentions;
using WelmeLio.Core.Architecture.Interface;
using WelmeLio.Core.WEBEngine.Versions.InternetFetch.Error;
using WelmeLio.Core.WEBEngine.Versions.InternetFetch.Result.Shared;
using WelmeLio.Core.WEBEngine.Versions.InternetFetch.Verb;

namespace WelmeLio.Core.WEBEngine.Versions.ResourceFetch.Shared
{
    /// <summary>A queued fetch and the caller's tracker on it.</summary>
    public class SiteFetchTask : ISiteFetchTask
    {
        private readonly object _lock = new object();
        private readonly CancellationTokenSource _cancellation = new CancellationTokenSource();
        private readonly ManualResetEventSlim _completed = new ManualResetEventSlim(false);
        private readonly Action<ITracker> _actComplete;

        private Status _status = Status.Waiting;
        private ResultBase _result;
        private Exception _error;
        private DateTime? _dtLastChange = DateTime.Now;

        public SiteFetchTask(string strTaskUrl, string strAccept, object objParams, HTTPVerb verb, bool bEnableLogging, Action<ITracker> actComplete)
        {
            TaskUrl = strTaskUrl ?? string.Empty;
            Accept = strAccept ?? string.Empty;
            Params = objParams;
            Verb = verb;
            EnableLogging = bEnableLogging;
            _actComplete = actComplete;
        }

        public string TaskUrl { get; }

        public string Accept { get; }

        public object Params { get; }

        public HTTPVerb Verb { get; }

        public bool EnableLogging { get; }

        public ResultBase Result
        {
            get { lock (_lock) { return _result; } }
        }

        /// <summary>What the fetch produced; reading it after a failed fetch throws InternetFetchException with the failed result.</summary>
        object ITracker.Result => Result is ResultError resultError ? throw new InternetFetchException(resultError) : Result;

        public Status Status
        {
            get { lock (_lock) { return _status; } }
        }

        public bool IsCompleted()
        {
            Status status = Status;
            return status == Status.Completed || status == Status.Cancelled || status == Status.Error;
        }

        /// <summary>The fetch error (of a <see cref="ResultError"/>) or the exception that broke the task.</summary>
        public Exception Error
        {
            get { lock (_lock) { return _error; } }
        }

        public DateTime? LastChange
        {
            get { lock (_lock) { return _dtLastChange; } }
        }

        public int TaskPosition => IsCompleted() ? 1 : 0;

        public int TaskSize => 1;

        /// <summary>Cancelled when the caller cancels the tracker.</summary>
        public CancellationToken Cancellation => _cancellation.Token;

        public string GetStatusMessage()
        {
            switch (Status)
            {
                case Status.Waiting:
                    return $"Waiting to fetch '{TaskUrl}'";
                case Status.Running:
                    return $"Fetching '{TaskUrl}'";
                case Status.Completed:
                    return $"Fetched '{TaskUrl}'";
                case Status.Cancelled:
                    return $"Cancelled fetching '{TaskUrl}'";
                default:
                    return $"Failed to fetch '{TaskUrl}'" + (Error != null ? ": " + Error.Message : string.Empty);
            }
        }

        public bool IsSucessful()
        {
            return Status == Status.Completed;
        }

        public void Cancel()
        {
            try
            {
                _cancellation.Cancel();
            }
            catch (ObjectDisposedException)
            {
                // Completed and released.
            }
        }

        public bool Wait(int intMillisecondsTimeout)
        {
            return _completed.Wait(intMillisecondsTimeout);
        }

        public void Wait()
        {
            _completed.Wait();
        }

        public override string ToString()
        {
            return GetStatusMessage();
        }

        // ==================== Manager side ==================== //

        /// <summary>Marks the task as running; false when it was cancelled (or already ended) and must not run.</summary>
        internal bool BeginRun()
        {
            lock (_lock)
            {
                if (_status != Status.Waiting || _cancellation.IsCancellationRequested)
                {
                    return false;
                }

                _status = Status.Running;
                _dtLastChange = DateTime.Now;
                return true;
            }
        }

        internal void SetResult(ResultBase result)
        {
            lock (_lock)
            {
                _result = result;
                _dtLastChange = DateTime.Now;
            }
        }

        /// <summary>Ends the task: its status follows its result, then the completion callback runs and waiters wake.</summary>
        internal void Complete(Exception expError = null)
        {
            lock (_lock)
            {
                if (_status == Status.Completed || _status == Status.Cancelled || _status == Status.Error)
                {
                    return;
                }

                if (expError != null)
                {
                    _error = expError;
                    _status = Status.Error;
                }
                else if (_cancellation.IsCancellationRequested && _status == Status.Waiting)
                {
                    _status = Status.Cancelled;
                }
                else if (_result is ResultError resultError)
                {
                    _error = resultError.Error;
                    _status = resultError.Status == ResponseStatus.Incomplete ? Status.Cancelled : Status.Error;
                }
                else
                {
                    _status = _cancellation.IsCancellationRequested ? Status.Cancelled : Status.Completed;
                }

                _dtLastChange = DateTime.Now;
            }

            try
            {
                _actComplete?.Invoke(this);
            }
            catch (Exception ex)
            {
                AppLog.Output.WriteError($"Fetch '{TaskUrl}': completion callback failed - {ex.Message}", "Internet Fetch", ex);
            }
            finally
            {
                _completed.Set();
            }
        }

        /// <summary>Ends a task that will never run (removed from the queue, or its manager stopped).</summary>
        internal void Abandon()
        {
            Cancel();
            Complete();
        }
    }
}
