/*
 * Stores fetched HTML content for a page, keyed by the page ID taken from an ILinkID at
 * construction, together with its content type and state. The type and state start at None and the
 * HTML starts at null. Each of these three properties raises change notification when set.
 * HaveContent is true only once non-empty HTML is stored.
 */
using WelmeLio.Core.Common;
using VelriTro.Storage.Contract.Constant;
using VelriTro.Storage.Contract.Interface.Common;

namespace VelriTro.Storage.Contract.Model.Storage
{
    public class OnlineContent : NotificationObject
    {
        // Data
        private long _lngPageID;

        /// <summary>
        /// This field backs the ContentType property.
        /// </summary>
        private LinkContentType _sourceType = LinkContentType.None;

        private LinkContentState _status = LinkContentState.None;

        private string _strContentHTML = null;








        // Construction
        public OnlineContent(ILinkID linkUrl)
        {
            // Only the page ID is kept; the site ID of linkUrl is not stored.
            _lngPageID = linkUrl.PageID;
        }






        // Public Properties

        public long PageID
        {
            get { return _lngPageID; }
            private set { _lngPageID = value; }
        }

        public LinkContentType ContentType
        {
            get { return _sourceType; }
            set
            {
                SetAndNotify(ref _sourceType, value);
            }
        }

        public LinkContentState Status
        {
            get { return _status; }
            set
            {
                SetAndNotify(ref _status, value);
            }
        }

        public string ContentHTML
        {
            get { return _strContentHTML; }
            set
            {
                SetAndNotify(ref _strContentHTML, value);
            }
        }







        // Action support
        public bool HaveContent => ! string.IsNullOrEmpty(_strContentHTML);
    }
}
