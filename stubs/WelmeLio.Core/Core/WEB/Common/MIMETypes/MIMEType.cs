// Replacement of the maker's WelmeLio framework (not served): written from the project's callers.
using System;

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

        public string Type { get; }

        public string SubType { get; }

        public static MIMEType Parse(string strValue)
        {
            string strMedia = (strValue ?? string.Empty).Split(';')[0];
            int iSlash = strMedia.IndexOf('/');
            return iSlash < 0 ? new MIMEType(strMedia, string.Empty) : new MIMEType(strMedia.Substring(0, iSlash), strMedia.Substring(iSlash + 1));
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
