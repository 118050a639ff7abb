// Replacement of the maker's WelmeLio framework (not served): written from the project's callers.
namespace WelmeLio.Core.Text.Serialisation.Shared
{
    /// <summary>
    /// The top-level kind of a media type, alphabetically ordered (callers rely on the order); the default is
    /// Application. ImageVector stands for "image/svg+xml".
    /// </summary>
    public enum FileDisposition
    {
        Application = 0,
        Audio = 1,
        Image = 2,
        ImageVector = 3,
        Message = 4,
        Model = 5,
        Multipart = 6,
        Text = 7,
        Video = 8,

        TEXT = Text
    }
}
