/*
 * Editable online details of a site: an online state, a URL and a name, each notifying on change.
 * It is bound to the owning SiteLE given at construction, and the copy constructor clones the
 * values onto a new owner.
 */
using WelmeLio.Core.Common;
using VelriTro.Storage.Contract.Constant;
namespace VelriTro.Storage.Contract.Model.Storage.LinkEditParts {
    public class SiteOnlineLE : NotificationObject {
        /// <summary>
        /// The back reference to the owning site, set once in a constructor.
        /// </summary>
        private readonly SiteLE _linkSite;
        private OnlineState _onlineState;
        private string _strURL;
        private string _strName;

        /* Construction */
        internal SiteOnlineLE(SiteLE linkSite) {
            this._linkSite = linkSite;
        }

        /// <summary>
        /// Binds the copy to linkSite and copies the values directly, so no notifications fire.
        /// </summary>
        internal SiteOnlineLE(SiteLE linkSite, SiteOnlineLE siteCopy) {
            this._linkSite = linkSite;
            this._onlineState = siteCopy._onlineState;
            this._strURL = siteCopy._strURL;
            this._strName = siteCopy._strName;
        }

        /* Public Properties */
        public SiteLE Site {
            get { return this._linkSite; }
        }

        public OnlineState OnlineStatus {
            get { return this._onlineState; }
            set { this.SetAndNotify(ref this._onlineState, value); }
        }

        public string URL {
            get { return this._strURL; }
            set { this.SetAndNotify(ref this._strURL, value); }
        }

        public string Name {
            get { return this._strName; }
            set { this.SetAndNotify(ref this._strName, value); }
        }
    }
}
