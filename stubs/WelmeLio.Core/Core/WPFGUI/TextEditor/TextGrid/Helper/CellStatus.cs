// Replacement of the maker's WelmeLio framework (not served): written from the project's callers.
namespace WelmeLio.Core.WPFGUI.TextEditor.TextGrid.Helper
{
    /// <summary>Why the grid asks for a cell: to show it, or to measure its text when fitting the columns.</summary>
    public enum CellStatus
    {
        Display,
        Measurement,
    }

    public static class CellStatusExtensions
    {
        public static bool IsMeasurement(this CellStatus cellStatus) => cellStatus == CellStatus.Measurement;
    }
}
