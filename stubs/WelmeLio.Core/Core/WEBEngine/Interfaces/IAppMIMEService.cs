// Replacement of the maker's WelmeLio framework (not served): written from the project's callers.
using WelmeLio.Core.WEB.Common.MIMETypes;

namespace WelmeLio.Core.WEBEngine.Interfaces
{
    /// <summary>The application service that holds its map of content types and file extensions.</summary>
    public interface IAppMIMEService
    {
        /// <summary>The application's content-type map.</summary>
        MIMETypeFileMap MimeTypes { get; }
    }
}
