using System;
using System.Collections.Generic;
using System.Text.Json.Serialization;
using System.Xml.Serialization;
using WelmeLio.Core.Collections;
using WelmeLio.Core.Common;
using VelriTro.Storage.Contract.Constant;

namespace VelriTro.Engine.Function.LocationActiveStore.Model
{
    /// <summary>
    /// Configuration of an active location (a folder filled from a source), stored as JSON in its record:
    /// the source path and how often it is refreshed.
    /// </summary>
    public abstract class ActiveConfigBase : NotificationObject
    {
        /// <summary>Unit of RefreshGap.</summary>
        public enum TimePeriod
        {
            Minutes,
            Hours,
            Days,
            Weeks
        }

        private string _path;
        private TimePeriod _refreshPeriod;
        private int _refreshGap;
        private HashSet<DayOfWeek> _refreshDays;
        private int _linkExpireDays;
        private int _version;
        private int _changeCount;
        private DateTime? _nextRefresh;
        private readonly SyncableSorted<string> _tags = new SyncableSorted<string>();

        protected ActiveConfigBase()
        {
            _refreshPeriod = TimePeriod.Hours;
            _refreshGap = 1;
            _linkExpireDays = 30;
        }

        /// <summary>
        /// _changeCount is not copied and starts at 0. RefreshDays is copied into a new set so the
        /// two configs do not share it.
        /// </summary>
        protected ActiveConfigBase(ActiveConfigBase configCopy)
        {
            _path = configCopy._path;
            _refreshPeriod = configCopy._refreshPeriod;
            _refreshGap = configCopy._refreshGap;
            _refreshDays = configCopy._refreshDays == null ? null : new HashSet<DayOfWeek>(configCopy._refreshDays);
            _linkExpireDays = configCopy._linkExpireDays;
            _version = configCopy._version;
            _nextRefresh = configCopy._nextRefresh;
            _tags.Add(configCopy._tags);
        }

        [XmlIgnore]
        [JsonIgnore]
        public abstract ActiveLocationType Type { get; }

        /// <summary>Source of the location (normalised by OnPathChange).</summary>
        public string Path
        {
            get { return _path; }
            set
            {
                // Null or empty values are stored as given, without OnPathChange.
                string path = string.IsNullOrEmpty(value) ? value : OnPathChange(value);
                SetAndNotifyChanging(ref _path, path, NotifyChange);
            }
        }

        public TimePeriod RefreshPeriod
        {
            get { return _refreshPeriod; }
            set { SetAndNotifyChanging(ref _refreshPeriod, value, NotifyChange); }
        }

        /// <summary>Number of RefreshPeriod units between refreshes.</summary>
        public int RefreshGap
        {
            get { return _refreshGap; }
            // Clamped to at least 1, e.g. 0 or -5 becomes 1, so the gap is never zero.
            set { SetAndNotifyChanging(ref _refreshGap, Math.Max(1, value), NotifyChange); }
        }

        /// <summary>Days on which refreshes may run (null: every day).</summary>
        public HashSet<DayOfWeek> RefreshDays
        {
            get { return _refreshDays; }
            set
            {
                // An empty set is stored as null, meaning every day. A non-empty set is kept as
                // the given instance.
                _refreshDays = value == null || value.Count == 0 ? null : value;
                // Not routed through SetAndNotifyChanging, so it counts a change even when the
                // value is the same.
                NotifyChange(nameof(RefreshDays));
                RaisePropertyChanged(nameof(RefreshDays));
            }
        }

        /// <summary>Days links taken from the source are kept.</summary>
        public int LinkExpireDays
        {
            get { return _linkExpireDays; }
            set { SetAndNotifyChanging(ref _linkExpireDays, Math.Max(1, value), NotifyChange); }
        }

        /// <summary>Tags chosen for the location (edited with the folder).</summary>
        public SyncableSorted<string> Tags
        {
            get { return _tags; }
        }

        /// <summary>Expiry date of a link taken from the source now.</summary>
        [XmlIgnore]
        [JsonIgnore]
        public DateTime LinkExpires
        {
            // Reckoned from the clock on every read.
            get { return DateTime.Now.AddDays(_linkExpireDays); }
        }

        /// <summary>Times the configuration was stored.</summary>
        public int Version
        {
            get { return _version; }
            set { _version = value; }
        }

        /// <summary>Changes since ResetChangeCount.</summary>
        [XmlIgnore]
        [JsonIgnore]
        public int ChangeCount
        {
            get { return _changeCount; }
        }

        /// <summary>When the next refresh is due (reckoned from now until ResetNextRefresh fixes it).</summary>
        [XmlIgnore]
        [JsonIgnore]
        public DateTime? NextRefresh
        {
            // Until ResetNextRefresh fixes it, the value moves with the clock. Any change clears
            // the fixed value again.
            get { return _nextRefresh ?? NextRefreshFrom(DateTime.Now); }
        }

        public void ResetNextRefresh()
        {
            _nextRefresh = NextRefreshFrom(DateTime.Now);
        }

        public void IncVersion()
        {
            _version++;
        }

        public void ResetChangeCount()
        {
            _changeCount = 0;
        }

        /// <summary>
        /// A configuration without a path cannot run.
        /// </summary>
        public virtual bool CanExecute()
        {
            return !string.IsNullOrEmpty(_path);
        }

        /// <summary>Normalises a new path; the result is stored.</summary>
        public virtual string OnPathChange(string path)
        {
            return path;
        }

        public abstract ActiveConfigBase Clone();

        /// <summary>Counts a change (SetAndNotifyChanging raises PropertyChanged).</summary>
        protected void NotifyChange(string propertyName)
        {
            // Clearing _nextRefresh makes the schedule reckoned afresh after any edit.
            _changeCount++;
            _nextRefresh = null;
        }

        private DateTime NextRefreshFrom(DateTime from)
        {
            TimeSpan gap;
            switch (_refreshPeriod)
            {
                case TimePeriod.Minutes: gap = TimeSpan.FromMinutes(_refreshGap); break;
                case TimePeriod.Days: gap = TimeSpan.FromDays(_refreshGap); break;
                // A week is 7 days times the gap. The default case covers Hours.
                case TimePeriod.Weeks: gap = TimeSpan.FromDays(7 * _refreshGap); break;
                default: gap = TimeSpan.FromHours(_refreshGap); break;
            }

            DateTime next = from + gap;
            if (_refreshDays != null && _refreshDays.Count > 0)
            {
                // Skips to midnight of each following day until an allowed day is reached, at most
                // 7 times. Friday 15:00 with a 1-hour gap and only Monday allowed gives Monday
                // 00:00.
                for (int i = 0; i < 7 && !_refreshDays.Contains(next.DayOfWeek); i++)
                {
                    next = next.Date.AddDays(1);
                }
            }

            return next;
        }
    }
}
