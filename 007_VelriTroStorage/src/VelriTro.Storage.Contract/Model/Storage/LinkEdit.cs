/*
 * Holds an editable link made of a site part and a page part, plus optional online parts that hang
 * off them. SiteLE and PageLE are created once, either from an ILinkID or from a URL string parsed
 * by LinkURL, and receive this instance as their owner. SiteOnline and PageOnline may be null;
 * EnsureOnline, UpdateOnline and RemoveOnline create, replace or clear them, and each of these
 * changes raises notification. Identity comes from the site and page IDs alone, so two edits of
 * the same link compare equal whatever their names or online data.
 */
using System;
using WelmeLio.Core.Common;
using VelriTro.Storage.Contract.Interface.Common;
using VelriTro.Storage.Contract.Model.Storage.LinkEditParts;
using VelriTro.Storage.Contract.Structure;

namespace VelriTro.Storage.Contract.Model.Storage
{
    public class LinkEdit : NotificationObject, ICloneable, ILinkIDEquate
    {
        // Data
        private readonly SiteLE _linkSite;

        private readonly PageLE _linkPage;

        private SiteOnlineLE _linkSiteOnline;

        private PageOnlineLE _linkPageOnline;








        // Construction
        public LinkEdit(string strURL)
            : this(new LinkURL(strURL))
        {
        }

        /// <summary>
        /// Both parts copy their ID and path from linkUrl. The string constructor reaches this one
        /// only after LinkURL has parsed the text, and LinkURL throws FormatException when it
        /// cannot.
        /// </summary>
        public LinkEdit(ILinkID linkUrl)
        {
            _linkSite = new SiteLE(this, linkUrl);
            _linkPage = new PageLE(this, linkUrl);
        }

        private LinkEdit(LinkEdit linkEditCopy)
        {
            // The new parts are owned by the copy, so their Link points at the clone and not at
            // the source.
            _linkSite = new SiteLE(this, linkEditCopy._linkSite);
            _linkPage = new PageLE(this, linkEditCopy._linkPage);

            // Each online part is rebuilt on the copy's own site or page part, and a null part
            // stays null. The fields are set directly, so no notification is raised while copying.
            _linkSiteOnline = linkEditCopy._linkSiteOnline == null ? null : new SiteOnlineLE(_linkSite, linkEditCopy._linkSiteOnline);
            _linkPageOnline = linkEditCopy._linkPageOnline == null ? null : new PageOnlineLE(_linkPage, linkEditCopy._linkPageOnline);
        }







        // Public Properties

        public static TimeSpan RecentWindow = new TimeSpan(30 * 24, 0, 0);






        /// <summary>
        /// The site path comes first and the page path follows it, with nothing added between them.
        /// </summary>
        public string FullPath => _linkSite.Path + _linkPage.Path;

        /// <summary>
        /// PageLE.Name never returns null, so an unnamed page shows its full path as the title.
        /// </summary>
        public string Title => string.IsNullOrEmpty(_linkPage.Name)
            ? FullPath
            : _linkPage.Name;





        public SiteLE Site => _linkSite;

        public PageLE Page => _linkPage;







        public SiteOnlineLE SiteOnline
        {
            get { return _linkSiteOnline; }
            private set { SetAndNotify(ref _linkSiteOnline, value); }
        }

        public PageOnlineLE PageOnline
        {
            get { return _linkPageOnline; }
            private set { SetAndNotify(ref _linkPageOnline, value); }
        }








        // Actions
        public bool HasOnline()
        {
            // Both online parts must be present; if only one of them exists, this reports false.
            return _linkSiteOnline != null && _linkPageOnline != null;
        }


        public void EnsureOnline()
        {
            // Only a missing part is created, so existing online data is kept.
            if (_linkSiteOnline == null)
            {
                SiteOnline = new SiteOnlineLE(Site);
            }

            if (_linkPageOnline == null)
            {
                PageOnline = new PageOnlineLE(Page);
            }
        }


        public void RemoveOnline()
        {
            SiteOnline = null;
            PageOnline = null;
        }


        public void UpdateOnline(LinkEdit linkEditSource)
        {
            // A null source, or a null part on it, clears that part here. Otherwise the part is
            // copied onto this instance's own Site or Page.
            if (linkEditSource?.SiteOnline == null)
            {
                SiteOnline = null;
            }
            else
            {
                SiteOnline = new SiteOnlineLE(Site, linkEditSource.SiteOnline);
            }

            if (linkEditSource?.PageOnline == null)
            {
                PageOnline = null;
            }
            else
            {
                PageOnline = new PageOnlineLE(Page, linkEditSource.PageOnline);
            }
        }










        // Equal management
        public bool Equals(ILinkIDEquate other)
        {
            // Any ILinkIDEquate is accepted, so a LinkEdit and a LinkURL with the same site and
            // page IDs compare equal.
            return _linkSite.ID == other.SiteID
                && _linkPage.ID == other.PageID;
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj))
            {
                return false;
            }
            if (ReferenceEquals(this, obj))
            {
                return true;
            }

            return obj is ILinkIDEquate linkOther
                && Equals(linkOther);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // This uses the same formula over the same two IDs as LinkURL.GetHashCode, so
                // objects that compare equal across the two types also hash alike. Multiplying by
                // 397 keeps the two halves from cancelling when they are combined with XOR.
                return (_linkSite.ID.GetHashCode() * 397) ^ _linkPage.ID.GetHashCode();
            }
        }





        // Copy support
        public object Clone()
        {
            return new LinkEdit(this);
        }







        // interface implementation support
        long ISiteID.SiteID => _linkSite.ID;

        /// <summary>
        /// The explicit implementations expose the part values under the interface names, so a
        /// LinkEdit can be passed wherever an ILinkID is expected.
        /// </summary>
        string ISiteID.SitePath => _linkSite.Path;

        long ILinkID.PageID => _linkPage.ID;

        string ILinkID.PagePath => _linkPage.Path;
    }
}
