/*
 * Editable site part of a link edit. It is owned by a LinkEdit and holds the site ID and path, a
 * description and a rating. ID and path can only be set by the constructors, either from an
 * ILinkID or by copying another SiteLE. Description and Rating raise change notifications.
 */
using WelmeLio.Core.Common;
using VelriTro.Storage.Contract.Interface.Common;
namespace VelriTro.Storage.Contract.Model.Storage.LinkEditParts {
    public class SiteLE : NotificationObject {
        private readonly LinkEdit _link;
        private long _lngID;
        private string _strPath;
        private string _strDescription;
        private int? _intRating;

        /* Construction */
        internal SiteLE(LinkEdit link) {
            this._link = link;
        }

        /// <summary>
        /// Seeds ID and path from the link ID and leaves description and rating unset.
        /// </summary>
        internal SiteLE(LinkEdit link, ILinkID linkUrl) {
            this._link = link;
            this._lngID = linkUrl.SiteID;
            this._strPath = linkUrl.SitePath;
        }

        /// <summary>
        /// Copies every field directly onto the new owner without raising notifications.
        /// </summary>
        internal SiteLE(LinkEdit link, SiteLE siteCopy) {
            this._link = link;
            this._lngID = siteCopy._lngID;
            this._strPath = siteCopy._strPath;
            this._strDescription = siteCopy._strDescription;
            this._intRating = siteCopy._intRating;
        }

        /* Public Properties */
        public LinkEdit Link {
            get { return this._link; }
        }

        public long ID {
            get { return this._lngID; }
            // The private setter only assigns the field and raises no notification.
            private set { this._lngID = value; }
        }

        public string Path {
            get { return this._strPath; }
            private set { this._strPath = value; }
        }

        public string Description {
            // A null description reads as "".
            get { return this._strDescription ?? string.Empty; }
            set { this.SetAndNotify(ref this._strDescription, value); }
        }

        public int? Rating {
            get { return this._intRating; }
            set {
                // Zero is stored as null, so setting 0 clears the rating and cannot be told apart
                // from unset.
                if (value == 0)
                    value = null;
                this.SetAndNotify(ref this._intRating, value);
            }
        }
    }
}
