// Replacement of the maker's WelmeLio framework (not served): written from the project's callers.
using System;
using WelmeLio.Core.Text.Serialisation.Shared;

namespace WelmeLio.Core.WEB.Common.MIMETypes
{
    /// <summary>A media type such as "text/html", without its parameters.</summary>
    public class MIMEType : IEquatable<MIMEType>
    {
        public MIMEType(string strType, string strSubType)
        {
            Type = (strType ?? string.Empty).Trim().ToLowerInvariant();
            SubType = (strSubType ?? string.Empty).Trim().ToLowerInvariant();
        }

        /// <summary>A type from its kind: "text", "image" ... (ImageVector gives "image").</summary>
        public MIMEType(FileDisposition fileDisposition, string strSubType) : this(TypeName(fileDisposition), strSubType)
        {
        }

        /// <summary>No media type: empty type and subtype.</summary>
        public static MIMEType Empty { get; } = new MIMEType(string.Empty, string.Empty);

        /// <summary>True for Empty (no type and no subtype).</summary>
        public bool IsEmpty => Type.Length == 0 && SubType.Length == 0;

        public string Type { get; }

        /// <summary>The top-level kind; "image/svg+xml" is ImageVector, an unknown type Application.</summary>
        public FileDisposition MainType
        {
            get
            {
                switch (Type)
                {
                    case "audio": return FileDisposition.Audio;
                    case "image": return SubType == "svg+xml" ? FileDisposition.ImageVector : FileDisposition.Image;
                    case "message": return FileDisposition.Message;
                    case "model": return FileDisposition.Model;
                    case "multipart": return FileDisposition.Multipart;
                    case "text": return FileDisposition.Text;
                    case "video": return FileDisposition.Video;
                    default: return FileDisposition.Application;
                }
            }
        }

        public string SubType { get; }

        public static MIMEType Parse(string strValue)
        {
            string strMedia = (strValue ?? string.Empty).Split(';')[0];
            int iSlash = strMedia.IndexOf('/');
            return iSlash < 0 ? new MIMEType(strMedia, string.Empty) : new MIMEType(strMedia.Substring(0, iSlash), strMedia.Substring(iSlash + 1));
        }

        private static string TypeName(FileDisposition fileDisposition)
        {
            return fileDisposition == FileDisposition.ImageVector ? "image" : fileDisposition.ToString().ToLowerInvariant();
        }

        public bool Equals(MIMEType other)
        {
            return other != null && Type == other.Type && SubType == other.SubType;
        }

        public override bool Equals(object obj) => Equals(obj as MIMEType);

        public override int GetHashCode() => HashCode.Combine(Type, SubType);

        public override string ToString()
        {
            return SubType.Length == 0 ? Type : Type + "/" + SubType;
        }
    }
}
