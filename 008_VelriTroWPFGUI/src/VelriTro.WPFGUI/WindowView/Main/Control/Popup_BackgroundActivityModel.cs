/*
 * Exposes the shared NotificationModel's tracker and message collections to the pop-up. It also
 * holds the pop-up's open state, raising change notification when that state changes.
 */
using System.Collections.ObjectModel;
using VelriTro.WPFGUI.WindowView.Options.Component;
using WelmeLio.Core.Common;

namespace VelriTro.WPFGUI.WindowView.Main.Control
{
    /// <summary>The pop-up of the status row that lists the background tasks and their messages.</summary>
    public class Popup_BackgroundActivityModel : NotificationObject
    {
        private readonly NotificationModel _notifications;
        private bool _bIsOpen;

        public Popup_BackgroundActivityModel(NotificationModel notifications)
        {
            _notifications = notifications;
        }

        /// <summary>
        /// The same collection instance as the model's, so the model's purges show in the pop-up
        /// without copying.
        /// </summary>
        public ObservableCollection<TrackerModel> Trackers => _notifications.Trackers;

        public ObservableCollection<MessageModel> Messages => _notifications.Messages;

        public bool IsOpen
        {
            get => _bIsOpen;
            set => SetAndNotify(ref _bIsOpen, value);
        }
    }
}
