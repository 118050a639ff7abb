/*
 * Represents one log entry for a page, tied to the page ID from an ILinkID, with a log type, a
 * creation time and entry text. The type, date and entry raise change notification when set.
 * HaveLog is true only when the entry text is non-empty.
 */
using WelmeLio.Core.Common;
using System;
using VelriTro.Storage.Contract.Constant;
using VelriTro.Storage.Contract.Interface.Common;

namespace VelriTro.Storage.Contract.Model.Storage
{
    public class PageLog : NotificationObject
    {
        // Data
        private long _lngPageID;

        private LinkLogType _logType;

        /// <summary>
        /// This holds DateTime.MinValue until it is assigned.
        /// </summary>
        private DateTime _dateCreated;

        private string _strEntry;







        // Construction
        public PageLog(ILinkID linkUrl)
        {
            _lngPageID = linkUrl.PageID;
        }







        // Public properties

        public long PageID
        {
            get { return _lngPageID; }
            private set { _lngPageID = value; }
        }

        public LinkLogType Type
        {
            get { return _logType; }
            set
            {
                SetAndNotify(ref _logType, value);
            }
        }

        public DateTime DateCreated
        {
            get { return _dateCreated; }
            set
            {
                SetAndNotify(ref _dateCreated, value);
            }
        }

        public string Entry
        {
            get { return _strEntry; }
            set
            {
                SetAndNotify(ref _strEntry, value);
            }
        }




        // Action support

        public bool HaveLog => ! string.IsNullOrEmpty(_strEntry);
    }
}
