/*
 * Holds an image for a link: its URL as a LinkURL, a type, a state and the raw bytes. Both public
 * constructors pass through the private one. The string form parses the text, and LinkURL throws
 * FormatException if that fails. The ILinkID form copies IDs and paths without parsing. No
 * property here raises change notification.
 */
using VelriTro.Storage.Contract.Constant;
using VelriTro.Storage.Contract.Interface.Common;
using VelriTro.Storage.Contract.Structure;

namespace VelriTro.Storage.Contract.Model.Storage
{
    public class OnlineImage
    {
        // Data
        private readonly LinkURL _imageLinkUrl = null;

        private OnlineImageType _imageType = OnlineImageType.None;

        private ImageOnlineState _imageState = ImageOnlineState.None;

        private byte[] _abImage = null;



        // Construction
        public OnlineImage(string strURL)
            : this(new LinkURL(strURL))
        {
        }

        public OnlineImage(ILinkID linkUrl)
            : this(new LinkURL(linkUrl))
        {
        }

        private OnlineImage(LinkURL linkUrl)
        {
            _imageLinkUrl = linkUrl;
            _abImage = null;
        }








        // Public Properties

        public LinkURL ImageURL => _imageLinkUrl;


        public OnlineImageType ImageType
        {
            get { return _imageType; }
            set { _imageType = value; }
        }

        public ImageOnlineState ImageStatus
        {
            get { return _imageState; }
            set { _imageState = value; }
        }

        public byte[] Image
        {
            get { return _abImage; }
            // The array is stored by reference as given.
            set { _abImage = value; }
        }



        // Action support

        public bool HaveImage => _abImage != null;
    }
}
