/*
 * Holds a link's identity alongside its online address parts, display name and HTML content. A
 * LinkURL built once from the supplied link ID answers every identity property. Equals and
 * GetHashCode also defer to that LinkURL, so the name and content fields play no part in equality.
 * Name and ContentHTML raise change notifications through SetAndNotify. The two online path
 * setters only assign their fields.
 */
using WelmeLio.Core.Common;
using VelriTro.Storage.Contract.Interface.Common;
using VelriTro.Storage.Contract.Structure;
namespace VelriTro.Storage.Contract.Model.Composite {
    public class LinkContent : NotificationObject, ILinkIDEquate {
        /// <summary>
        /// Created only in the constructor and never replaced, so identity cannot change during
        /// this object's lifetime.
        /// </summary>
        private readonly LinkURL _linkUrl;
        private string _strOnlineSitePath;
        private string _strOnlinePagePath;
        private string _strName;
        private string _strContentHTML;

        public LinkContent(ILinkID linkId) {
            this._linkUrl = new LinkURL(linkId);
        }

        /* Public Properties */
        public string FullPath {
            get { return this._linkUrl.FullPath; }
        }

        public long SiteID {
            get { return this._linkUrl.SiteID; }
        }

        public string SitePath {
            get { return this._linkUrl.SitePath; }
        }

        public long PageID {
            get { return this._linkUrl.PageID; }
        }

        public string PagePath {
            get { return this._linkUrl.PagePath; }
        }

        public string OnlineURL {
            // Joins the site and page parts with no separator, so the site part must carry any
            // slash needed. For example, "s" and "/p" give "s/p". C# concatenation treats a null
            // part as empty, so two nulls give "".
            get { return this._strOnlineSitePath + this._strOnlinePagePath; }
        }

        public string OnlineSitePath {
            get { return this._strOnlineSitePath; }
            set { this._strOnlineSitePath = value; }
        }

        public string OnlinePagePath {
            get { return this._strOnlinePagePath; }
            set { this._strOnlinePagePath = value; }
        }

        public string Name {
            // An unset or empty name reads as FullPath. Setting null or "" therefore brings the
            // fallback back.
            get { return string.IsNullOrEmpty(this._strName) ? this.FullPath : this._strName; }
            set { this.SetAndNotify(ref this._strName, value); }
        }

        public string ContentHTML {
            get { return this._strContentHTML; }
            set { this.SetAndNotify(ref this._strContentHTML, value); }
        }

        /* Public Methods */
        public bool HasContent() {
            // Reads the backing field, so both null and "" count as no content.
            return !string.IsNullOrEmpty(this._strContentHTML);
        }

        /* Public - IEquatable */
        public bool Equals(ILinkIDEquate other) {
            return this._linkUrl.Equals(other);
        }

        /* Public - Object Overrides */
        public override bool Equals(object obj) {
            return this._linkUrl.Equals(obj);
        }

        public override int GetHashCode() {
            return this._linkUrl.GetHashCode();
        }
    }
}
