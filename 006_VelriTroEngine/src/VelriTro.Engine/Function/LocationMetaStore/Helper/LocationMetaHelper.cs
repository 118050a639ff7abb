/*
 * Builds the starting list layout for a location that has no stored one, picked from the kind of
 * view in the given selection. Every call returns a new object, so callers may change it without
 * touching other views.
 */
using System.ComponentModel;

using VelriTro.Engine.Function.LocationMetaStore.Model;
using VelriTro.Engine.Model;
using VelriTro.Engine.Navigation;
using VelriTro.Storage.Contract.Interface.Storage;

namespace VelriTro.Engine.Function.LocationMetaStore.Helper;

/// <summary>
/// Layout defaults of the locations.
/// </summary>
public static class LocationMetaHelper
{
    /// <summary>
    /// Layout of a location without a stored one: by name, except views of incoming links (newest first).
    /// </summary>
    public static LocationLayout CreateDefaultLayout(SourceSelection sourceSelection)
    {
        // Baseline for folders, tags, groups, a null selection and any view not named below:
        // medium list sorted by name ascending, no grouping.
        LocationLayout layout = new LocationLayout
        {
            Layout = LinkViewLayout.List_Medium,
            SortType = LinkViewSort.Name,
            SortDirection = ListSortDirection.Ascending,
            GroupType = LinkViewGroup.None
        };

        if (sourceSelection == null)
        {
            return layout;
        }

        switch (sourceSelection.SourceType)
        {
            // Construct views show the most recently added links first.
            case ViewType.Construct:
                layout.SortType = LinkViewSort.DateAdded;
                layout.SortDirection = ListSortDirection.Descending;
                break;

            case ViewType.Open:
                // Open views not named here, such as No_Folders, keep the name sort.
                switch (sourceSelection.OpenType)
                {
                    case OpenType.New:
                    case OpenType.All:
                    case OpenType.Deleted:
                        layout.SortType = LinkViewSort.DateAdded;
                        layout.SortDirection = ListSortDirection.Descending;
                        break;

                    case OpenType.Expired:
                    case OpenType.Missing:
                    case OpenType.Errored:
                    case OpenType.Redirected:
                        // Status views sort by site; the direction stays ascending from the
                        // baseline and links are grouped by status.
                        layout.SortType = LinkViewSort.Site;
                        layout.GroupType = LinkViewGroup.Status;
                        break;
                }
                break;
        }

        return layout;
    }
}
