using System;

using VelriTro.Engine.AsyncOperation.OnlineCheck.Constant;

namespace VelriTro.Engine.AsyncOperation.OnlineCheck.Extras
{
    /// <summary>
    /// Daily time window in which background checks may run (Always: no window).
    /// </summary>
    public class CheckWindow
    {
        private readonly CheckPeriod _period;
        private readonly TimeSpan _start;
        private readonly TimeSpan _end;

        public CheckWindow()
            : this(CheckPeriod.Always, TimeSpan.Zero, TimeSpan.Zero)
        {
        }

        public CheckWindow(CheckPeriod period, TimeSpan start, TimeSpan end)
        {
            _period = period;
            // Clamped to one day: a negative value becomes 00:00 and a value of a day or more
            // becomes 23:59:59.
            _start = ClampTimeOfDay(start);
            _end = ClampTimeOfDay(end);
        }

        public CheckPeriod Period => _period;

        /// <summary>Time of day the window opens.</summary>
        public TimeSpan Start => _start;

        /// <summary>Time of day the window closes (before Start: the window runs over midnight).</summary>
        public TimeSpan End => _end;

        /// <summary>True when checks may run now.</summary>
        public bool InWindow()
        {
            return InWindow(DateTime.Now.TimeOfDay);
        }

        /// <summary>
        /// Time until the window next opens: zero-length waits are never returned; when the window is open
        /// (or there is none) TimeSpan.MaxValue, as nothing waits on it. Never null.
        /// </summary>
        public TimeSpan? TimeToNextStart()
        {
            TimeSpan now = DateTime.Now.TimeOfDay;
            if (InWindow(now))
            {
                return TimeSpan.MaxValue;
            }

            // Only reached outside an open BetweenTimes window. With start 08:00 and now 22:00,
            // -14h plus one day gives a 10h wait.
            TimeSpan wait = _start - now;
            if (wait <= TimeSpan.Zero)
            {
                wait += TimeSpan.FromDays(1);
            }

            return wait;
        }

        private bool InWindow(TimeSpan timeOfDay)
        {
            // Any period other than BetweenTimes, or equal start and end, means there is no window
            // and checks may always run.
            if (_period != CheckPeriod.BetweenTimes || _start == _end)
            {
                return true;
            }

            if (_start < _end)
            {
                return timeOfDay >= _start && timeOfDay < _end;
            }

            // The window runs over midnight. For 22:00 to 06:00 both 23:00 and 05:00 match, and
            // 12:00 does not.
            return timeOfDay >= _start || timeOfDay < _end;
        }

        private static TimeSpan ClampTimeOfDay(TimeSpan time)
        {
            if (time < TimeSpan.Zero)
            {
                return TimeSpan.Zero;
            }

            return time >= TimeSpan.FromDays(1) ? new TimeSpan(23, 59, 59) : time;
        }
    }
}
