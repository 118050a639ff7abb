/*
 * Extension IsEmpty reports whether a ListFilterQP would narrow a list. A null filter counts as
 * empty. So does one with no search text, no online state, the full rating range and no included
 * or excluded tags.
 */
using VelriTro.Storage.Contract.Model.Parameter;

namespace VelriTro.Storage.Contract.Helper
{
    public static class FilterHelper
    {
        public static bool IsEmpty(this ListFilterQP listFilter)
        {
            if (listFilter == null)
            {
                return true;
            }

            if (!string.IsNullOrEmpty(listFilter.Search))
            {
                return false;
            }

            if (listFilter.OnlineState.HasValue)
            {
                return false;
            }

            // The rating range counts only when narrower than 0 to 5: RatingMin 1 or RatingMax 4
            // makes the filter non-empty.
            if (listFilter.RatingMin > 0 || listFilter.RatingMax < 5)
            {
                return false;
            }

            if (listFilter.InlcudeTags != null && listFilter.InlcudeTags.Length > 0)
            {
                return false;
            }

            if (listFilter.ExcludeTags != null && listFilter.ExcludeTags.Length > 0)
            {
                return false;
            }

            return true;
        }
    }
}
