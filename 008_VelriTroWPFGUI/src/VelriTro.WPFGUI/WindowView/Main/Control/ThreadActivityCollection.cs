/*
 * Mirrors a LinkCheckManager's queue count and running state into two notifying properties.
 * RefreshStatus polls the manager and also runs on each assignment of the manager.
 */
using VelriTro.Engine.AsyncOperation.OnlineCheck;
using WelmeLio.Core.Common;

namespace VelriTro.WPFGUI.WindowView.Main.Control
{
    /// <summary>The activity of the document's background checker, shown in the status row.</summary>
    public class ThreadActivityCollection : NotificationObject
    {
        private LinkCheckManager _linkCheckManager;
        private bool _bActive;
        private int _iTasksQueued;

        public LinkCheckManager LinkCheckManager
        {
            get => _linkCheckManager;
            set
            {
                _linkCheckManager = value;
                RefreshStatus();
            }
        }

        /// <summary>True while the checker has pages queued.</summary>
        public bool Active
        {
            get => _bActive;
            private set => SetAndNotify(ref _bActive, value);
        }

        public int TasksQueued
        {
            get => _iTasksQueued;
            private set => SetAndNotify(ref _iTasksQueued, value);
        }

        public void RefreshStatus()
        {
            // With no manager, the count is 0 and the collection is inactive.
            TasksQueued = _linkCheckManager?.TasksQueued ?? 0;
            // Uses the count just set: a manager that is running with 0 tasks queued is still
            // shown as inactive.
            Active = _linkCheckManager != null && _linkCheckManager.Running && TasksQueued > 0;
        }
    }
}
