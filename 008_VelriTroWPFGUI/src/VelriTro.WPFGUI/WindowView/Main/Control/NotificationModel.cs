using System;
using System.Collections.ObjectModel;
using System.Linq;
using VelriTro.WPFGUI.WindowView.Options.Component;
using WelmeLio.Core.Common;

namespace VelriTro.WPFGUI.WindowView.Main.Control
{
    /// <summary>The main window's notifications: the background tasks running or just ended, and the messages they left.</summary>
    public class NotificationModel
    {
        private readonly ObservableCollection<TrackerModel> _trackers = new ObservableCollection<TrackerModel>();
        private readonly ObservableCollection<MessageModel> _messages = new ObservableCollection<MessageModel>();

        public ObservableCollection<TrackerModel> Trackers => _trackers;

        public ObservableCollection<MessageModel> Messages => _messages;

        /// <summary>Updates the trackers shown and drops those completed more than the given milliseconds ago; true when one was dropped.</summary>
        public bool PurgeOldTasks(int iMilliseconds)
        {
            bool bRemoved = false;
            foreach (TrackerModel tracker in _trackers.ToList())
            {
                tracker.CheckChanged();
                if (tracker.Tracker.IsCompleted() && DateTime.Now - (tracker.Tracker.LastChange ?? DateTime.MinValue) > TimeSpan.FromMilliseconds(iMilliseconds))
                {
                    bRemoved |= _trackers.Remove(tracker);
                }
            }
            return bRemoved;
        }

        /// <summary>Drops the messages shown for longer than the given milliseconds.</summary>
        public void PurgeOldMessages(int iMilliseconds)
        {
            foreach (MessageModel message in _messages.Where(m => DateTime.Now - m.Created > TimeSpan.FromMilliseconds(iMilliseconds)).ToList())
            {
                _messages.Remove(message);
            }
        }
    }

    /// <summary>A message left by a background task.</summary>
    public class MessageModel : NotificationObject
    {
        public MessageModel(string strMessage)
        {
            Message = strMessage;
        }

        public string Message { get; }

        public DateTime Created { get; } = DateTime.Now;
    }
}
