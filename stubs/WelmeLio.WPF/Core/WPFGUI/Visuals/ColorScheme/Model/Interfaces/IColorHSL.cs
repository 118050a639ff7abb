// Replacement of the maker's WelmeLio framework (not served): written from the project's callers.
namespace WelmeLio.Core.WPFGUI.Visuals.ColorScheme.Model.Interfaces
{
    /// <summary>A colour as hue (degrees, 0-360), saturation and luminance (0-1).</summary>
    public interface IColorHSL
    {
        double Hue { get; }

        double Saturation { get; }

        double Luminance { get; }
    }
}
