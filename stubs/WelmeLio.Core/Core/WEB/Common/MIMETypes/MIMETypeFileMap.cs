// Replacement of the maker's WelmeLio framework (not served): written from the project's callers.
using System;
using System.Collections.Generic;
using System.IO;

namespace WelmeLio.Core.WEB.Common.MIMETypes
{
    /// <summary>Maps file extensions to media types and back; CreateDefault gives the common web and document types.</summary>
    public class MIMETypeFileMap
    {
        private readonly Dictionary<string, MIMETypeDescriptor> _dictByExtension = new Dictionary<string, MIMETypeDescriptor>(StringComparer.OrdinalIgnoreCase);
        private readonly Dictionary<MIMEType, MIMETypeDescriptor> _dictByType = new Dictionary<MIMEType, MIMETypeDescriptor>();

        /// <summary>Adds a type; an extension already mapped keeps its first type.</summary>
        public void Add(MIMETypeDescriptor descriptor)
        {
            if (descriptor == null) return;

            if (!_dictByType.ContainsKey(descriptor.MIMEType)) _dictByType[descriptor.MIMEType] = descriptor;
            foreach (string strExtension in descriptor.Extensions)
            {
                if (!_dictByExtension.ContainsKey(strExtension)) _dictByExtension[strExtension] = descriptor;
            }
        }

        public void Add(string strMIMEType, string strDescription, params string[] arrExtensions)
        {
            Add(new MIMETypeDescriptor(MIMEType.Parse(strMIMEType), strDescription, arrExtensions));
        }

        /// <summary>The descriptor of an extension (with or without dot), or null.</summary>
        public MIMETypeDescriptor FindExtension(string strExtension)
        {
            if (string.IsNullOrWhiteSpace(strExtension)) return null;
            return _dictByExtension.TryGetValue(strExtension.Trim().TrimStart('.'), out MIMETypeDescriptor descriptor) ? descriptor : null;
        }

        /// <summary>The descriptor of a media type, or null.</summary>
        public MIMETypeDescriptor FindType(MIMEType mimeType)
        {
            if (mimeType == null) return null;
            return _dictByType.TryGetValue(mimeType, out MIMETypeDescriptor descriptor) ? descriptor : null;
        }

        /// <summary>The media type of a file name, path or address by its extension; null when unknown.</summary>
        public MIMEType FromFileName(string strFileName)
        {
            return FindExtension(ExtensionOf(strFileName))?.MIMEType;
        }

        /// <summary>The extension of a file name or of an address's path (query and fragment left out), without dot.</summary>
        public static string ExtensionOf(string strFileName)
        {
            if (string.IsNullOrWhiteSpace(strFileName)) return string.Empty;

            string strPath = strFileName.Trim();
            int iCut = strPath.IndexOfAny(new[] { '?', '#' });
            if (iCut >= 0 && strPath.Contains("://")) strPath = strPath.Substring(0, iCut);

            int iSlash = Math.Max(strPath.LastIndexOf('/'), strPath.LastIndexOf('\\'));
            string strName = iSlash >= 0 ? strPath.Substring(iSlash + 1) : strPath;
            int iDot = strName.LastIndexOf('.');
            return iDot < 0 ? string.Empty : strName.Substring(iDot + 1);
        }

        /// <summary>A map of the common types of the web, documents, archives and media.</summary>
        public static MIMETypeFileMap CreateDefault()
        {
            MIMETypeFileMap fileMap = new MIMETypeFileMap();

            fileMap.Add("text/html", "HTML document", "html", "htm", "shtml", "xht");
            fileMap.Add("application/xhtml+xml", "XHTML document", "xhtml");
            fileMap.Add("text/plain", "Text", "txt", "text", "log");
            fileMap.Add("text/csv", "Comma separated values", "csv");
            fileMap.Add("text/tab-separated-values", "Tab separated values", "tsv", "tab");
            fileMap.Add("text/css", "Style sheet", "css");
            fileMap.Add("text/javascript", "Script", "js", "mjs");
            fileMap.Add("text/markdown", "Markdown", "md", "markdown");
            fileMap.Add("text/calendar", "Calendar", "ics");
            fileMap.Add("text/vcard", "Contact", "vcf");
            fileMap.Add("application/xml", "XML document", "xml", "xsl", "xsd", "opml");
            fileMap.Add("application/rss+xml", "RSS feed", "rss");
            fileMap.Add("application/atom+xml", "Atom feed", "atom");
            fileMap.Add("application/rdf+xml", "RDF document", "rdf");
            fileMap.Add("application/json", "JSON document", "json");
            fileMap.Add("application/pdf", "PDF document", "pdf");
            fileMap.Add("application/rtf", "Rich text", "rtf");
            fileMap.Add("application/msword", "Word document", "doc", "dot");
            fileMap.Add("application/vnd.openxmlformats-officedocument.wordprocessingml.document", "Word document", "docx");
            fileMap.Add("application/vnd.ms-excel", "Excel workbook", "xls");
            fileMap.Add("application/vnd.openxmlformats-officedocument.spreadsheetml.sheet", "Excel workbook", "xlsx");
            fileMap.Add("application/vnd.ms-powerpoint", "PowerPoint presentation", "ppt", "pps");
            fileMap.Add("application/vnd.openxmlformats-officedocument.presentationml.presentation", "PowerPoint presentation", "pptx");
            fileMap.Add("application/vnd.oasis.opendocument.text", "OpenDocument text", "odt");
            fileMap.Add("application/vnd.oasis.opendocument.spreadsheet", "OpenDocument spreadsheet", "ods");
            fileMap.Add("application/epub+zip", "EPUB book", "epub");
            fileMap.Add("application/zip", "ZIP archive", "zip");
            fileMap.Add("application/gzip", "GZip archive", "gz", "tgz");
            fileMap.Add("application/x-bzip2", "BZip2 archive", "bz2");
            fileMap.Add("application/x-7z-compressed", "7-Zip archive", "7z");
            fileMap.Add("application/vnd.rar", "RAR archive", "rar");
            fileMap.Add("application/x-tar", "Tar archive", "tar");
            fileMap.Add("application/octet-stream", "Binary", "bin", "exe", "dll", "msi", "iso", "dmg");
            fileMap.Add("application/x-shockwave-flash", "Flash", "swf");
            fileMap.Add("application/java-archive", "Java archive", "jar");
            fileMap.Add("image/jpeg", "JPEG image", "jpg", "jpeg", "jpe", "jfif");
            fileMap.Add("image/png", "PNG image", "png");
            fileMap.Add("image/gif", "GIF image", "gif");
            fileMap.Add("image/bmp", "Bitmap image", "bmp", "dib");
            fileMap.Add("image/webp", "WebP image", "webp");
            fileMap.Add("image/avif", "AVIF image", "avif");
            fileMap.Add("image/tiff", "TIFF image", "tif", "tiff");
            fileMap.Add("image/x-icon", "Icon", "ico", "cur");
            fileMap.Add("image/svg+xml", "SVG image", "svg", "svgz");
            fileMap.Add("audio/mpeg", "MP3 audio", "mp3");
            fileMap.Add("audio/ogg", "Ogg audio", "oga", "ogg");
            fileMap.Add("audio/wav", "Wave audio", "wav");
            fileMap.Add("audio/aac", "AAC audio", "aac", "m4a");
            fileMap.Add("audio/flac", "FLAC audio", "flac");
            fileMap.Add("video/mp4", "MP4 video", "mp4", "m4v");
            fileMap.Add("video/webm", "WebM video", "webm");
            fileMap.Add("video/ogg", "Ogg video", "ogv");
            fileMap.Add("video/x-msvideo", "AVI video", "avi");
            fileMap.Add("video/quicktime", "QuickTime video", "mov", "qt");
            fileMap.Add("video/x-matroska", "Matroska video", "mkv");
            fileMap.Add("video/mpeg", "MPEG video", "mpeg", "mpg");
            fileMap.Add("font/woff", "WOFF font", "woff");
            fileMap.Add("font/woff2", "WOFF2 font", "woff2");
            fileMap.Add("font/ttf", "TrueType font", "ttf");
            fileMap.Add("font/otf", "OpenType font", "otf");

            return fileMap;
        }
    }
}
