/*
 * Holds the page half of a LinkEdit: an ID and path taken from an ILinkID, plus editable details
 * such as name, description, rating, browser, open mode, expiry and last click. The editable
 * setters all go through SetAndNotify. ID and Path have private setters and are filled only by the
 * constructors. All three constructors are internal and take the owning LinkEdit, which Link
 * returns. The copy constructor duplicates every value but attaches the copy to a new owner.
 */
using System;
using WelmeLio.Core.Common;
using VelriTro.Storage.Contract.Constant;
using VelriTro.Storage.Contract.Interface.Common;

namespace VelriTro.Storage.Contract.Model.Storage.LinkEditParts
{
    public class PageLE : NotificationObject
    {
        // data
        private readonly LinkEdit _link;

        private long _lngID;

        private string _strPath;

        private string _strName;

        private string _strDescription;

        private int? _intRating;

        private string _strBrowserID;

        private LinkOpenMode _openMode;

        private DateTime? _dtExpires;

        private DateTime? _dtLastClick;




        /// <summary>
        /// With this constructor the ID stays 0 and the path stays null.
        /// </summary>
        internal PageLE(LinkEdit link)
        {
            _link = link;
        }


        internal PageLE(LinkEdit link, ILinkID linkUrl)
        {
            _link = link;
            // The ID and path are copied here once; nothing else in this class changes them
            // afterwards.
            _lngID = linkUrl.PageID;
            _strPath = linkUrl.PagePath;
        }


        /// <summary>
        /// The backing fields are copied as they are, so a null name stays null instead of becoming
        /// empty, and no notifications are raised.
        /// </summary>
        internal PageLE(LinkEdit link, PageLE pageCopy)
        {
            _link = link;
            _lngID = pageCopy._lngID;
            _strPath = pageCopy._strPath;
            _strName = pageCopy._strName;
            _strDescription = pageCopy._strDescription;
            _intRating = pageCopy._intRating;
            _strBrowserID = pageCopy._strBrowserID;
            _openMode = pageCopy._openMode;
            _dtExpires = pageCopy._dtExpires;
            _dtLastClick = pageCopy._dtLastClick;
        }






        public LinkEdit Link => _link;

        public long ID
        {
            get { return _lngID; }
            private set { _lngID = value; }
        }

        public string Path
        {
            get { return _strPath; }
            private set { _strPath = value; }
        }





        public string Name
        {
            get
            {
                // Callers never see null here; an unset name reads as an empty string.
                if (_strName == null)
                {
                    return string.Empty;
                }

                return _strName;
            }
            set
            {
                SetAndNotify(ref _strName, value);
            }
        }

        public string Description
        {
            get
            {
                if (_strDescription == null)
                {
                    return string.Empty;
                }

                return _strDescription;
            }
            set
            {
                SetAndNotify(ref _strDescription, value);
            }
        }

        public int? Rating
        {
            get { return _intRating; }
            set
            {
                // Ensure rating is in range 1 to 5 when non-zero
                if (value == 0)
                {
                    value = null;
                }
                if (value != null)
                {
                    value = Math.Max((int)value, 1);
                    value = Math.Min((int)value, 5);
                }

                SetAndNotify(ref _intRating, value);
            }
        }

        public string BrowserID
        {
            get
            {
                // Follows the same rule as Name: an unset browser ID reads as an empty string.
                if (_strBrowserID == null)
                {
                    return string.Empty;
                }

                return _strBrowserID;
            }
            set
            {
                SetAndNotify(ref _strBrowserID, value);
            }
        }

        public LinkOpenMode OpenMode
        {
            get { return _openMode; }
            set
            {
                SetAndNotify(ref _openMode, value);
            }
        }

        public DateTime? DateExpires
        {
            get { return _dtExpires; }
            set
            {
                SetAndNotify(ref _dtExpires, value);
            }
        }

        public DateTime? DateLastClick
        {
            get { return _dtLastClick; }
            set
            {
                SetAndNotify(ref _dtLastClick, value);
            }
        }
    }
}
