// Replacement of the maker's WelmeLio framework (not served): written from the project's callers.
namespace WelmeLio.ApplicationCore.WPF.Banner.Interfaces
{
    /// <summary>A window that shows a banner message over its content (BannerHelper).</summary>
    public interface IBannerWindow
    {
    }
}
