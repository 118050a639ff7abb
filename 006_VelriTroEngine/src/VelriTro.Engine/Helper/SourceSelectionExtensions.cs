/*
 * Decides which actions a source selection allows, based on its view type and, for Open views, its
 * open type. A null selection allows nothing.
 */
using VelriTro.Engine.Model;
using VelriTro.Engine.Navigation;
using VelriTro.Storage.Contract.Interface.Storage;

namespace VelriTro.Engine.Helper
{
    public static class SourceSelectionExtensions
    {
        /// <summary>
        /// Group never allows adding. An Open view allows it only for Search, RSS and Notes. An
        /// Open view with no OpenType breaks out of the switch and, like every other view type,
        /// gets true.
        /// </summary>
        public static bool CanAdd(this SourceSelection sourceSelection)
        {
            if (sourceSelection == null) return false;

            ViewType viewType = sourceSelection.SourceType;
            OpenType? openType = sourceSelection.OpenType;
            switch (viewType)
            {
                case ViewType.Group:
                    return false;

                case ViewType.Open:
                    if (openType != null)
                    {
                        switch (openType)
                        {
                            case OpenType.Search:
                            case OpenType.RSS:
                            case OpenType.Notes:
                                return true;

                            default:
                                return false;
                        }
                    }
                    // Reached only when OpenType is null.
                    break;

            }

            return true;
        }

        /// <summary>
        /// Every view type except Group allows delete.
        /// </summary>
        public static bool CanDelete(this SourceSelection sourceSelection)
        {
            if (sourceSelection == null) return false; ;

            ViewType viewType = sourceSelection.SourceType;

            switch (viewType)
            {
                case ViewType.Group:
                    return false;

                default:
                    return true;
            }
        }

        /// <summary>
        /// Returns true only for an Open view whose OpenType is Expunged; a null OpenType is
        /// compared as default(OpenType).
        /// </summary>
        public static bool IsPerminentDelete(this SourceSelection sourceSelection)
        {
            if (sourceSelection == null) return false;

            ViewType viewType = sourceSelection.SourceType;
            OpenType? openType = sourceSelection.OpenType;

            switch (viewType)
            {
                case ViewType.Open:
                    return (openType ?? default) == OpenType.Expunged;

                default:
                    return false;
            }
        }

        /// <summary>
        /// Only Open views of type Bookmarks, History, RSS or Expunged can be emptied; a null
        /// OpenType matches no case and gives false.
        /// </summary>
        public static bool CanEmpty(this SourceSelection sourceSelection)
        {
            if (sourceSelection == null) return false;

            ViewType viewType = sourceSelection.SourceType;
            OpenType? openType = sourceSelection.OpenType;

            switch (viewType)
            {
                case ViewType.Open:
                    switch (openType)
                    {
                        case OpenType.Bookmarks:
                        case OpenType.History:
                        case OpenType.RSS:
                        case OpenType.Expunged:
                            return true;

                        default:
                            return false;
                    }

                default:
                    return false;
            }
        }

    }
}
