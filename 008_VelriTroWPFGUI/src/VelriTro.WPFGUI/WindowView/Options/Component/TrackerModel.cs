/*
 * Wraps a tracker so its status, message and progress can be bound in the options view. A caller
 * polls CheckChanged, which compares the tracker's last-change time with a cached copy and, when
 * they differ, raises change notifications for every exposed property.
 */
using System;
using WelmeLio.Core.Architecture.AsyncWorker.ActionState;
using WelmeLio.Core.Architecture.Interface;
using WelmeLio.Core.Common;

namespace VelriTro.WPFGUI.WindowView.Options.Component
{
    public class TrackerModel : NotificationObject
    {
        private readonly ITracker _trackerWrapped;
        private DateTime? _dtLastChange;

        internal TrackerModel(ITracker tModel)
        {
            _trackerWrapped = tModel;
            // Taking the timestamp now means the first CheckChanged returns false unless the
            // tracker changed after construction.
            _dtLastChange = _trackerWrapped.LastChange;
        }

        public ITracker Tracker => _trackerWrapped;

        public Status Status => _trackerWrapped.Status;

        public string Message => _trackerWrapped.GetStatusMessage();

        public int TaskPosition { get { return ProgressVisible ? _trackerWrapped.TaskPosition : 0; } }

        public int TaskSize { get { return ProgressVisible ? _trackerWrapped.TaskSize : 0; } }

        /// <summary>
        /// Progress shows only when TaskSize is positive and the position does not exceed it; for
        /// example, position 5 of size 3 hides it, and TaskPosition and TaskSize then report 0.
        /// </summary>
        public bool ProgressVisible { get { return _trackerWrapped.TaskSize > 0 && !(_trackerWrapped.TaskPosition > _trackerWrapped.TaskSize); } }

        internal bool CheckChanged()
        {
            if (_dtLastChange != _trackerWrapped.LastChange)
            {
                _dtLastChange = _trackerWrapped.LastChange;
                RaisePropertyChanged("Status");
                RaisePropertyChanged("Message");
                RaisePropertyChanged("ProgressVisible");
                RaisePropertyChanged("TaskPosition");
                RaisePropertyChanged("TaskSize");
                // True tells the poller that bindings were refreshed on this pass.
                return true;
            }
            return false;
        }
    }
}
