using System.ComponentModel;

using VelriTro.Engine.Navigation;

namespace VelriTro.Engine.Function.LocationMetaStore.Model;

/// <summary>
/// How a location's link list is shown: layout, sort and grouping (stored as JSON in the location's meta).
/// </summary>
public class LocationLayout
{
    public LinkViewLayout Layout { get; set; }

    public LinkViewSort SortType { get; set; }

    public ListSortDirection SortDirection { get; set; }

    public LinkViewGroup GroupType { get; set; }

    /// <summary>
    /// Shallow member-wise copy; setting a property on the copy does not change the original.
    /// </summary>
    public LocationLayout Clone()
    {
        return (LocationLayout)MemberwiseClone();
    }
}
