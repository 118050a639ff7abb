// Replacement of the maker's WelmeLio framework (not served): written from the project's callers.
namespace WelmeLio.Core.IO.Common
{
    /// <summary>What a path the user gave stands for.</summary>
    public enum PathType
    {
        Unknown = 0,
        None = Unknown,
        File,
        Directory,
        URL,
        WEBPage
    }
}
