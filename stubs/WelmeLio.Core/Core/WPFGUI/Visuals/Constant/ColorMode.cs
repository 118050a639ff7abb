// Replacement of the maker's WelmeLio framework (not served): written from the project's callers.
namespace WelmeLio.Core.WPFGUI.Visuals.Constant
{
    /// <summary>How the application is coloured: by its accent theme, or plain light or dark.</summary>
    public enum ColorMode
    {
        Theme,
        Light,
        Dark
    }
}
