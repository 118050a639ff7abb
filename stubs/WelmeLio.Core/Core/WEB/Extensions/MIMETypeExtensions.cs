// Replacement of the maker's WelmeLio framework (not served): written from the project's callers.
using WelmeLio.Core.WEB.Common.MIMETypes;

namespace WelmeLio.Core.WEB.Extensions
{
    /// <summary>Classifies media types for choosing how to read a fetched resource; a null type is none of them.</summary>
    public static class MIMETypeExtensions
    {
        /// <summary>text/html or application/xhtml+xml.</summary>
        public static bool IsHTML(this MIMEType mimeType)
        {
            if (mimeType == null) return false;
            return (mimeType.Type == "text" && mimeType.SubType == "html") ||
                   (mimeType.Type == "application" && mimeType.SubType == "xhtml+xml");
        }

        /// <summary>Any image/* type.</summary>
        public static bool IsImage(this MIMEType mimeType)
        {
            return mimeType != null && mimeType.Type == "image";
        }

        /// <summary>RSS, Atom or RDF feeds (application/rss+xml, application/atom+xml, application/rdf+xml, text/rss ...).</summary>
        public static bool IsFeed(this MIMEType mimeType)
        {
            if (mimeType == null) return false;
            if (mimeType.Type != "application" && mimeType.Type != "text") return false;

            switch (mimeType.SubType)
            {
                case "rss+xml":
                case "atom+xml":
                case "rdf+xml":
                case "rss":
                case "atom":
                case "x-rss+xml":
                case "x-atom+xml":
                case "feed+json":
                    return true;
            }
            return false;
        }

        /// <summary>Plain XML: text/xml or application/xml.</summary>
        public static bool IsXML(this MIMEType mimeType)
        {
            return mimeType != null && (mimeType.Type == "text" || mimeType.Type == "application") && mimeType.SubType == "xml";
        }

        /// <summary>An XML-based application type (application/*+xml) other than XHTML.</summary>
        public static bool IsXMLApplication(this MIMEType mimeType)
        {
            return mimeType != null && mimeType.Type == "application" && mimeType.SubType.EndsWith("+xml") && mimeType.SubType != "xhtml+xml";
        }

        /// <summary>Content that is not text: octet streams, images, audio, video, fonts and application types that are not text-based.</summary>
        public static bool IsBinary(this MIMEType mimeType)
        {
            if (mimeType == null || mimeType.Type.Length == 0) return false;

            switch (mimeType.Type)
            {
                case "text":
                case "message":
                case "multipart":
                    return false;
                case "application":
                    string strSubType = mimeType.SubType;
                    return !(strSubType == "xml" || strSubType.EndsWith("+xml") || strSubType == "json" || strSubType.EndsWith("+json") ||
                             strSubType == "javascript" || strSubType == "x-javascript" || strSubType == "ecmascript" ||
                             strSubType == "x-www-form-urlencoded" || strSubType.Length == 0);
            }
            return true;
        }

        /// <summary>True for feed types; with bAllowXML also for plain XML and XML application types, which a feed is often served as.</summary>
        public static bool CouldBeFeed(this MIMEType mimeType, bool bAllowXML = true)
        {
            if (mimeType.IsFeed()) return true;
            return bAllowXML && (mimeType.IsXML() || mimeType.IsXMLApplication());
        }
    }
}
