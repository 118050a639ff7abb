/*
 * Parses a URL into a site part and a page part and gives each a 64-bit ID from the FNV1a hasher
 * set to 64 bits. The site path is the scheme plus domain and the page path is the path and query.
 * The site ID hashes the site path, while the page ID hashes the whole URL text, so the same page
 * path on two sites gets two page IDs. The string and Url constructors throw FormatException on
 * failure, while TryParse returns null instead. The copy constructors take values as they are,
 * without hashing again.
 */
using System;
using WelmeLio.Core.WEB.Location;
using VelriTro.Storage.Contract.Interface.Common;
using WelmeLio.Core.Encrypt.Hash.FNV;
using System.Text;

namespace VelriTro.Storage.Contract.Structure
{
    public class LinkURL : ILinkIDEquate
    {
   
        // Data
        private string _strSitePath;
        private long _lngSiteID;
        private string _strPagePath;
        private long _lngPageID;





        // construct
        private LinkURL()
        {
        }

        public LinkURL(string strURL)
        {
            // ParseLink fills all four fields, or leaves them untouched and returns false, in
            // which case the exception message includes the rejected text.
            if (!ParseLink(strURL))
            {
                throw new FormatException("URL '" + strURL + "' cannot be parsed.");
            }
        }

        public LinkURL(Url link)
        {
            if (!ParseLink(link))
            {
                throw new FormatException("URL '" + link + "' cannot be parsed.");
            }
        }

        /// <summary>
        /// The IDs are taken from the source as they are and are not recomputed from its paths.
        /// </summary>
        public LinkURL(ILinkID linkUrlCopy)
        {
            _strSitePath = linkUrlCopy.SitePath;
            _lngSiteID = linkUrlCopy.SiteID;
            _strPagePath = linkUrlCopy.PagePath;
            _lngPageID = linkUrlCopy.PageID;
        }

        public LinkURL(LinkURL linkUrlCopy)
        {
            _strSitePath = linkUrlCopy._strSitePath;
            _lngSiteID = linkUrlCopy._lngSiteID;
            _strPagePath = linkUrlCopy._strPagePath;
            _lngPageID = linkUrlCopy._lngPageID;
        }








        // Public Properties

        public long SiteID
        {
            get { return _lngSiteID; }
            private set { _lngSiteID = value; }
        }

        public string SitePath
        {
            get { return _strSitePath; }
            private set { _strSitePath = value; }
        }

        public long PageID
        {
            get { return _lngPageID; }
            private set { _lngPageID = value; }
        }

        public string PagePath
        {
            get { return _strPagePath; }
            private set { _strPagePath = value; }
        }

        public string FullPath => _strSitePath + _strPagePath;








        // Actions

        public LinkURL Clone()
        {
            return new LinkURL(this);
        }





        // Equal management
        public bool Equals(ILinkIDEquate other)
        {
            // Any ILinkIDEquate is accepted, so this matches a LinkEdit with the same two IDs.
            return _lngSiteID == other.SiteID
                && _lngPageID == other.PageID;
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
                // unchecked lets the multiplication wrap instead of throwing. Each long ID is
                // first folded into an int by its own GetHashCode.
                return (_lngSiteID.GetHashCode() * 397) ^ _lngPageID.GetHashCode();
            }
        }







        // Standard conversion
        public override string ToString()
        {
            return FullPath;
        }



        /// <summary>
        /// Attempts to parse a possible null string into a LinkURL object
        /// Returns null on failure.
        /// </summary>
        public static LinkURL TryParse(string strURL)
        {
            // Null or empty input returns null without parsing. The private constructor is used so
            // that a failed parse gives null instead of an exception.
            if (!string.IsNullOrEmpty(strURL))
            {
                LinkURL linkNew = new LinkURL();
                if (linkNew.ParseLink(strURL))
                {
                    return linkNew;
                }
            }
            return null;
        }




        // Helper parsing actions
        private bool ParseLink(string strURL)
        {
            // The text is wrapped in a Url, with "http" passed as the second argument, and parsing
            // continues in the Url overload.
            return ParseLink(new Url(strURL, "http"));
        }


        // Helper parsing actions
        private bool ParseLink(Url urlNew)
        {
            // Only an absolute URL is accepted; otherwise no field is set and false is returned.
            if (urlNew.IsAbsolute(false))
            {
                _strSitePath = urlNew.SchemaAndDomain();
                _lngSiteID = GetInt64HashCode(_strSitePath);

                _strPagePath = urlNew.PathAndQuery();
                // The page ID is hashed from the whole URL text, including the site, not from the
                // page path alone.
                _lngPageID = GetInt64HashCode(urlNew.ToString());

                return true;
            }
            return false;
        }


        private long GetInt64HashCode(string strText)
        {
            long lngHash = 0;
            // Null or empty text gives an ID of 0.
            if (!string.IsNullOrEmpty(strText))
            {
                FNV1a hasher = new FNV1a(64);

                // Encoding.Unicode produces fixed UTF-16 little-endian bytes, so the same text
                // always hashes to the same ID, unlike string.GetHashCode, which can differ
                // between processes.
                byte[] byteValue = System.Text.Encoding.Unicode.GetBytes(strText);

                byte[] hash = hasher.ComputeHash(byteValue);

                // The first eight bytes of the hash are read as a long in the machine's byte
                // order.
                lngHash = BitConverter.ToInt64(hash, 0);
            }
            return lngHash;
        }
    }
}
