/*
 * Editable online details of a page, tied to the PageLE that owns it. The details are state, path,
 * name, description, publish date, HTTP status, content type, load time and last check time. Every
 * property setter notifies through SetAndNotify. The copy constructor clones the values onto a new
 * owner. UpgradeOnlineStatus lets the state only move upward in enum order.
 */
using System;
using System.Net;
using WelmeLio.Core.Common;
using WelmeLio.Core.WEB.Common.MIMETypes;
using VelriTro.Storage.Contract.Constant;
namespace VelriTro.Storage.Contract.Model.Storage.LinkEditParts {
    public class PageOnlineLE : NotificationObject {
        /// <summary>
        /// The owning page is fixed at construction and never reassigned.
        /// </summary>
        private readonly PageLE _linkPage;
        private OnlineState _onlineState;
        private string _strPath;
        private string _strName;
        private string _strDescription;
        private DateTime? _dtPublished;
        private MIMEType _contentMimeType;
        private HttpStatusCode? _httpResponseCode;
        private long? _lngLoadTime;
        private DateTime? _dtLastCheck;

        /* Construction */
        internal PageOnlineLE(PageLE linkPage) {
            this._linkPage = linkPage;
        }

        /// <summary>
        /// Attaches the copy to the given page rather than to pageCopy's page. Fields are copied
        /// directly, so no notifications fire during the copy.
        /// </summary>
        internal PageOnlineLE(PageLE linkPage, PageOnlineLE pageCopy) {
            this._linkPage = linkPage;
            this._onlineState = pageCopy._onlineState;
            this._strPath = pageCopy._strPath;
            this._strName = pageCopy._strName;
            this._strDescription = pageCopy._strDescription;
            this._dtPublished = pageCopy._dtPublished;
            this._contentMimeType = pageCopy._contentMimeType;
            this._httpResponseCode = pageCopy._httpResponseCode;
            this._lngLoadTime = pageCopy._lngLoadTime;
            this._dtLastCheck = pageCopy._dtLastCheck;
        }

        /* Public Properties */
        public PageLE Page {
            get { return this._linkPage; }
        }

        public OnlineState OnlineStatus {
            get { return this._onlineState; }
            set { this.SetAndNotify(ref this._onlineState, value); }
        }

        public string Path {
            get { return this._strPath; }
            set { this.SetAndNotify(ref this._strPath, value); }
        }

        public string Name {
            get { return this._strName; }
            set { this.SetAndNotify(ref this._strName, value); }
        }

        public string Description {
            get { return this._strDescription; }
            set { this.SetAndNotify(ref this._strDescription, value); }
        }

        public DateTime? DatePublished {
            get { return this._dtPublished; }
            set { this.SetAndNotify(ref this._dtPublished, value); }
        }

        public HttpStatusCode? HTTPResponseCode {
            get { return this._httpResponseCode; }
            set { this.SetAndNotify(ref this._httpResponseCode, value); }
        }

        public MIMEType ContentType {
            get { return this._contentMimeType; }
            set { this.SetAndNotify(ref this._contentMimeType, value); }
        }

        public long? LoadTime {
            get { return this._lngLoadTime; }
            set { this.SetAndNotify(ref this._lngLoadTime, value); }
        }

        public DateTime? DateLastCheck {
            get { return this._dtLastCheck; }
            set { this.SetAndNotify(ref this._dtLastCheck, value); }
        }

        /* Public Methods */
        public bool UpgradeOnlineStatus(OnlineState onlineState) {
            // Compares the enum values by order. An equal or lower state changes nothing and
            // returns false.
            if (onlineState <= this._onlineState)
                return false;
            // Writes the field directly and then announces the change by its literal property
            // name. That string must match the OnlineStatus property name for listeners to react.
            this._onlineState = onlineState;
            this.RaisePropertyChanged("OnlineStatus");
            return true;
        }
    }
}
