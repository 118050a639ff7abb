using System;
using System.Collections.Generic;
using WelmeLio.Core.Common;
using WelmeLio.Core.Data.Model.Interfaces.StorageList;
using WelmeLio.Core.WEB.Common.MIMETypes;
using VelriTro.Storage.Contract.Constant;
using VelriTro.Storage.Contract.Interface.Common;
using VelriTro.Storage.Contract.Model.Other;
using VelriTro.Storage.Contract.Model.Storage;
using VelriTro.Storage.Contract.Structure;
namespace VelriTro.Storage.Contract.Model.Composite {
    /// <summary>
    /// One row of a link list: the link (site and page), its page columns, online state and images,
    /// and the tags (and, for some views, the folders) it is filed under. Keyed by page ID.
    /// </summary>
    public class LinkView : NotificationObject, ILinkIDEquate, IListItem<long> {
        private readonly LinkURL _linkUrl;
        /// <summary>
        /// Both lists are created once and never replaced. UpdateFrom refills them in place, so
        /// references held to Tags or Folders stay valid.
        /// </summary>
        private readonly List<Tag> _listTags = new List<Tag>();
        private readonly List<FolderList> _listFolders = new List<FolderList>();
        private string _strName;
        private string _strDescription;
        private bool _bHasNote;
        private bool _bHasContent;
        /// <summary>
        /// Backs both Rating and RatingView; they differ only in which names they raise.
        /// </summary>
        private int? _intRating;
        private string _strBrowserID;
        private LinkOpenMode _openMode;
        private DateTime? _dateExpires;
        private DateTime? _dateLastClick;
        private DateTime _dateCreated;
        private DateTime _dateModified;
        private DateTime? _datePublished;
        private string _strIconImagePath;
        private ImageOnlineState? _iconImageStatus;
        private string _strPageImagePath;
        private ImageOnlineState? _pageImageStatus;
        private OnlineState? _pageStatus;
        private string _strContentTypeName;
        private MIMEType _mimeContentType;
        private DateTime? _dateLastCheck;

        /* Construction */
        public LinkView(ILinkID linkId) {
            this._linkUrl = new LinkURL(linkId);
        }

        /// <summary>
        /// A link not yet read from storage: strName is the page name to store with it (may be empty).
        /// </summary>
        public LinkView(ILinkID linkId, string strName)
            : this(linkId) {
            // Set on the field, not through Name, so no change is raised during construction.
            this._strName = strName;
        }

        /* Public Properties - identity */

        /// <summary>
        /// List key: the page ID.
        /// </summary>
        public long ID {
            // The list key is the page ID alone, while equality also goes by the site ID.
            get { return this._linkUrl.PageID; }
        }

        public LinkURL LinkUrl {
            get { return this._linkUrl; }
        }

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

        /* Public Properties - stored columns */

        /// <summary>
        /// The stored page name; may be empty (see DisplayName).
        /// </summary>
        public string Name {
            get { return this._strName; }
            set {
                // DisplayName is derived from the name, so it is raised too.
                if (this.SetAndNotify(ref this._strName, value)) {
                    this.RaisePropertyChanged(nameof(this.DisplayName));
                }
            }
        }

        public string Description {
            get { return this._strDescription; }
            set { this.SetAndNotify(ref this._strDescription, value); }
        }

        public bool HasNote {
            get { return this._bHasNote; }
            set { this.SetAndNotify(ref this._bHasNote, value); }
        }

        public bool HasContent {
            get { return this._bHasContent; }
            set { this.SetAndNotify(ref this._bHasContent, value); }
        }

        /// <summary>
        /// The effective rating (page rating, else site rating); null when not rated.
        /// Setting it notifies Rating, then every property (so that a row bound to RatingView shows the new value),
        /// but never RatingView by name: see RatingView.
        /// </summary>
        public int? Rating {
            get { return this._intRating; }
            set {
                if (this.SetAndNotify(ref this._intRating, value)) {
                    // An empty property name is the INotifyPropertyChanged convention for "all
                    // properties changed".
                    this.RaisePropertyChanged(string.Empty);
                }
            }
        }

        /// <summary>
        /// The rating as edited in the list: the same value as Rating, but a change notifies "RatingView",
        /// which the list takes as a user edit to store. Refreshes (UpdateFrom, the mapper) set Rating instead,
        /// so that they are not written back.
        /// </summary>
        public int? RatingView {
            get { return this._intRating; }
            set {
                // Raised as RatingView first, then as Rating by name. This setter never sends the
                // all-properties notice that the Rating setter adds.
                if (this.SetAndNotify(ref this._intRating, value, nameof(this.RatingView))) {
                    this.RaisePropertyChanged(nameof(this.Rating));
                }
            }
        }

        public string BrowserID {
            get { return this._strBrowserID; }
            set { this.SetAndNotify(ref this._strBrowserID, value); }
        }

        public LinkOpenMode OpenMode {
            get { return this._openMode; }
            set { this.SetAndNotify(ref this._openMode, value); }
        }

        public DateTime? Expires {
            get { return this._dateExpires; }
            set { this.SetAndNotify(ref this._dateExpires, value); }
        }

        public DateTime? LastClick {
            get { return this._dateLastClick; }
            set { this.SetAndNotify(ref this._dateLastClick, value); }
        }

        public DateTime Created {
            get { return this._dateCreated; }
            set {
                if (this.SetAndNotify(ref this._dateCreated, value)) {
                    // PublishedEffective falls back to Created, so it changes with it.
                    this.RaisePropertyChanged(nameof(this.PublishedEffective));
                }
            }
        }

        public DateTime Modified {
            get { return this._dateModified; }
            set { this.SetAndNotify(ref this._dateModified, value); }
        }

        /// <summary>
        /// Publication date found online (feeds, page meta); null when unknown.
        /// </summary>
        public DateTime? Published {
            get { return this._datePublished; }
            set {
                if (this.SetAndNotify(ref this._datePublished, value)) {
                    this.RaisePropertyChanged(nameof(this.PublishedEffective));
                }
            }
        }

        public string IconImagePath {
            get { return this._strIconImagePath; }
            set { this.SetAndNotify(ref this._strIconImagePath, value); }
        }

        public ImageOnlineState? IconImageStatus {
            get { return this._iconImageStatus; }
            set { this.SetAndNotify(ref this._iconImageStatus, value); }
        }

        public string PageImagePath {
            get { return this._strPageImagePath; }
            set { this.SetAndNotify(ref this._strPageImagePath, value); }
        }

        public ImageOnlineState? PageImageStatus {
            get { return this._pageImageStatus; }
            set { this.SetAndNotify(ref this._pageImageStatus, value); }
        }

        /// <summary>
        /// Result of the last online check; null when never checked.
        /// </summary>
        public OnlineState? PageStatus {
            get { return this._pageStatus; }
            set { this.SetAndNotify(ref this._pageStatus, value); }
        }

        /// <summary>
        /// MIME type reported online, as stored (e.g. "text/html"); see ContentType.
        /// </summary>
        public string ContentTypeName {
            get { return this._strContentTypeName; }
            set {
                if (this.SetAndNotify(ref this._strContentTypeName, value)) {
                    // Drops the cached parse so that ContentType reparses the new name on its next
                    // read.
                    this._mimeContentType = null;
                    this.RaisePropertyChanged(nameof(this.ContentType));
                }
            }
        }

        public DateTime? LastCheck {
            get { return this._dateLastCheck; }
            set { this.SetAndNotify(ref this._dateLastCheck, value); }
        }

        /// <summary>
        /// Tags of the link, kept sorted by name by the storage that fills it.
        /// </summary>
        public List<Tag> Tags {
            // The live list is returned. Adding to it or removing from it raises no notification.
            get { return this._listTags; }
        }

        /// <summary>
        /// Folders of the link, filled only by views that include folders (ILinkViewFetch.IncludeFolders).
        /// </summary>
        public List<FolderList> Folders {
            get { return this._listFolders; }
        }

        /* Public Properties - computed */

        /// <summary>
        /// Name to show: the page name, else the address.
        /// </summary>
        public string DisplayName {
            // Whitespace-only names also fall back to the address, unlike LinkNote.Name, which
            // checks only for null or empty.
            get { return string.IsNullOrWhiteSpace(this._strName) ? this.FullPath : this._strName; }
        }

        /// <summary>
        /// Host of the site without a leading "www." (e.g. "example.com"), else the site path.
        /// </summary>
        public string SiteName {
            get {
                string strSitePath = this.SitePath;
                // Empty, never null, when the site has no path.
                if (string.IsNullOrEmpty(strSitePath)) {
                    return string.Empty;
                }
                if (Uri.TryCreate(strSitePath, UriKind.Absolute, out Uri uriSite) && !string.IsNullOrEmpty(uriSite.Host)) {
                    string strHost = uriSite.Host;
                    return strHost.StartsWith("www.", StringComparison.OrdinalIgnoreCase) ? strHost.Substring(4) : strHost;
                }
                return strSitePath;
            }
        }

        /// <summary>
        /// Date to sort by publication: the published date, else the date the link was created.
        /// </summary>
        public DateTime? PublishedEffective {
            // Never null despite the nullable type: Created is a non-nullable DateTime, so the
            // fallback is DateTime.MinValue even when Created was never set.
            get { return this._datePublished ?? this._dateCreated; }
        }

        /// <summary>
        /// ContentTypeName parsed; an empty type (never null) when none is stored.
        /// </summary>
        public MIMEType ContentType {
            get {
                if (this._mimeContentType == null) {
                    this._mimeContentType = MIMEType.Parse(this._strContentTypeName);
                }
                return this._mimeContentType;
            }
        }

        /* Public Methods */

        /// <summary>
        /// True when the link has an icon (iconImage) or page image (otherwise) address to fetch.
        /// </summary>
        public bool ShouldTryFetchImage(bool iconImage) {
            // Checks only that an address is stored. IconImageStatus and PageImageStatus are
            // ignored, so an address whose image is known to be Missing still returns true.
            return !string.IsNullOrEmpty(iconImage ? this._strIconImagePath : this._strPageImagePath);
        }

        /// <summary>
        /// Copies the columns of a fresher read of the same link (as in a delta refresh).
        /// </summary>
        public void UpdateFrom(LinkView linkView) {
            // Every column goes through its setter, so only columns that differ raise changes,
            // along with derived ones such as DisplayName, PublishedEffective and ContentType.
            this.Name = linkView.Name;
            this.Description = linkView.Description;
            this.HasNote = linkView.HasNote;
            this.HasContent = linkView.HasContent;
            // Must stay Rating. Setting RatingView here would make the list store the refreshed
            // value as a user edit.
            this.Rating = linkView.Rating;
            this.BrowserID = linkView.BrowserID;
            this.OpenMode = linkView.OpenMode;
            this.Expires = linkView.Expires;
            this.LastClick = linkView.LastClick;
            this.Created = linkView.Created;
            this.Modified = linkView.Modified;
            this.Published = linkView.Published;
            this.IconImagePath = linkView.IconImagePath;
            this.IconImageStatus = linkView.IconImageStatus;
            this.PageImagePath = linkView.PageImagePath;
            this.PageImageStatus = linkView.PageImageStatus;
            this.PageStatus = linkView.PageStatus;
            this.ContentTypeName = linkView.ContentTypeName;
            this.LastCheck = linkView.LastCheck;

            // Guards against updating from itself. Clearing first would empty the source list too
            // and lose the tags; the same applies to the folders below.
            if (!ReferenceEquals(this._listTags, linkView._listTags)) {
                this._listTags.Clear();
                this._listTags.AddRange(linkView._listTags);
                // Raised whenever the list is refilled, even with the same contents, since the
                // entries are not compared.
                this.RaisePropertyChanged(nameof(this.Tags));
            }

            if (!ReferenceEquals(this._listFolders, linkView._listFolders)) {
                this._listFolders.Clear();
                this._listFolders.AddRange(linkView._listFolders);
                this.RaisePropertyChanged(nameof(this.Folders));
            }
        }

        /* Public - IEquatable */
        public bool Equals(ILinkIDEquate other) {
            // Goes by the link, not the columns, so a fresher read equals the stale row it
            // replaces.
            return this._linkUrl.Equals(other);
        }

        /* Public - Object Overrides */
        public override bool Equals(object obj) {
            return this._linkUrl.Equals(obj);
        }

        public override int GetHashCode() {
            return this._linkUrl.GetHashCode();
        }

        public override string ToString() {
            return this.FullPath;
        }
    }
}
