// Replacement of the maker's WelmeLio framework (not served): written from the project's callers.
using System;
using System.Collections.Generic;

namespace WelmeLio.Core.WEB.Common.MIMETypes
{
    /// <summary>A media type with the file extensions (without dot, lower case) and description that go with it.</summary>
    public class MIMETypeDescriptor
    {
        public MIMETypeDescriptor(MIMEType mimeType, string strDescription, params string[] arrExtensions)
        {
            MIMEType = mimeType ?? throw new ArgumentNullException(nameof(mimeType));
            Description = strDescription ?? string.Empty;

            List<string> listExtensions = new List<string>();
            foreach (string strExtension in arrExtensions ?? Array.Empty<string>())
            {
                if (!string.IsNullOrWhiteSpace(strExtension)) listExtensions.Add(strExtension.Trim().TrimStart('.').ToLowerInvariant());
            }
            Extensions = listExtensions;
        }

        public MIMEType MIMEType { get; }

        public string Description { get; }

        public IReadOnlyList<string> Extensions { get; }

        public override string ToString() => MIMEType.ToString();
    }
}
