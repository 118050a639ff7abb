/*
 * Records one metadata entry for a page: the page ID from an ILinkID, a meta ID, an item number, a
 * type, a value and a creation time. Every settable property raises change notification. The meta
 * ID is converted with the CaseCapitalise text extension before it is stored.
 */
using System;
using WelmeLio.Core.Common;
using VelriTro.Storage.Contract.Constant;
using VelriTro.Storage.Contract.Interface.Common;
using WelmeLio.Core.Text.Extensions;

namespace VelriTro.Storage.Contract.Model.Storage
{
    public class OnlineMeta : NotificationObject
    {
        // Data
        private long _lngPageID;

        private string _strMetaID;

        private int _intItem;

        private OnlineMetaType _metaType;

        private string _strValue;

        /// <summary>
        /// This holds default(DateTime), which is DateTime.MinValue, until it is assigned.
        /// </summary>
        private DateTime _dateCreated;





        // Construction
        public OnlineMeta(ILinkID linkUrl)
        {
            _lngPageID = linkUrl.PageID;
        }







        // Public properties

        public long PageID
        {
            get { return _lngPageID; }
            private set { _lngPageID = value; }
        }

        public string MetaID
        {
            get { return _strMetaID; }
            set
            {
                // The conversion happens before SetAndNotify, so the stored value and the
                // notification both carry the converted text.
                value = value.CaseCapitalise();
                SetAndNotify(ref _strMetaID, value);
            }
        }

        public int Item
        {
            get { return _intItem; }
            set
            {
                SetAndNotify(ref _intItem, value);

            }
        }

        public OnlineMetaType Type
        {
            get { return _metaType; }
            set
            {
                SetAndNotify(ref _metaType, value);
            }
        }

        public string Value
        {
            get { return _strValue; }
            set
            {
                SetAndNotify(ref _strValue, value);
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
    }
}
