// Replacement of the maker's WelmeLio framework (not served): written from the project's callers.
using System;
using System.Globalization;
using WelmeLio.Core.Architecture.Helper;
using WelmeLio.Core.Architecture.Interface;

namespace WelmeLio.Core.Architecture.AsyncWorker
{
    /// <summary>Progress of a task as the task reports it: message template, status text, position and size; safe to read from other threads.</summary>
    public abstract class MonitorBase : IMonitor
    {
        public const string StatusPlaceholder = MessageTemplate.Status;
        public const string PositionPlaceholder = MessageTemplate.TaskPosition;

        private readonly object _lock = new object();
        private string _strTemplate = StatusPlaceholder;
        private string _strStatus;
        private int _intPosition;
        private int _intSize;
        private DateTime? _dtLastChange;

        public abstract bool Running { get; }

        public DateTime? LastChange
        {
            get { lock (_lock) { return _dtLastChange; } }
        }

        public int TaskPosition
        {
            get { lock (_lock) { return _intPosition; } }
        }

        public int TaskSize
        {
            get { lock (_lock) { return _intSize; } }
        }

        /// <summary>The status text given by Initialise, or null when the task has not named one.</summary>
        public string StatusText
        {
            get { lock (_lock) { return _strStatus; } }
        }

        public void SetMessageTemplate(string strTemplate)
        {
            lock (_lock)
            {
                _strTemplate = strTemplate ?? string.Empty;
                Touch();
            }
        }

        public void Initialise(string strStatus, int intTaskSize)
        {
            lock (_lock)
            {
                _strStatus = strStatus;
                _intSize = Math.Max(0, intTaskSize);
                _intPosition = 0;
                Touch();
            }
        }

        public void Initialise(int intTaskSize)
        {
            lock (_lock)
            {
                _intSize = Math.Max(0, intTaskSize);
                _intPosition = 0;
                Touch();
            }
        }

        public void Initialise(string strStatus)
        {
            lock (_lock)
            {
                _strStatus = strStatus;
                _intSize = 0;
                _intPosition = 0;
                Touch();
            }
        }

        public void UpdateProgress(int intPosition)
        {
            lock (_lock)
            {
                _intPosition = intPosition;
                Touch();
            }
        }

        /// <summary>The template with the status (the given default when the task named none) and the position filled in.</summary>
        public string FormatMessage(string strDefaultStatus)
        {
            return FormatMessage(strDefaultStatus, false);
        }

        /// <summary>As FormatMessage, but the given status replaces the task's own status text when bReplaceStatus is set.</summary>
        public string FormatMessage(string strStatusGiven, bool bReplaceStatus)
        {
            lock (_lock)
            {
                string strStatus = (bReplaceStatus ? strStatusGiven : _strStatus ?? strStatusGiven) ?? string.Empty;
                string strPosition = _intPosition.ToString(CultureInfo.CurrentCulture);

                return MessageTemplate.Fill(_strTemplate, strStatus, strPosition);
            }
        }

        /// <summary>Records that something about the task changed now.</summary>
        protected internal void Touch()
        {
            lock (_lock)
            {
                _dtLastChange = DateTime.Now;
            }
        }
    }

    /// <summary>What a running action sees: its parameter, where it puts its result, and its progress and cancellation.</summary>
    public class Monitor<TParams, TResult> : MonitorBase
    {
        private volatile bool _bCancelled;

        public Monitor(TParams parameter)
        {
            Parameter = parameter;
        }

        public TParams Parameter { get; }

        public TResult Result { get; set; }

        public override bool Running => !_bCancelled;

        public bool Cancelled => _bCancelled;

        /// <summary>Turns Running false; the action stops at its next check.</summary>
        public void Cancel()
        {
            _bCancelled = true;
            Touch();
        }
    }

    /// <summary>A monitor for work run directly, with no tracker: always running; progress is kept but nobody reads it.</summary>
    public class MonitorEmpty : MonitorBase
    {
        public override bool Running => true;
    }
}
