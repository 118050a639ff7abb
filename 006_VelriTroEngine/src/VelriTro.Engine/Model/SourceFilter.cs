/*
 * Holds one immutable link-list filter: search text, optional online state, rating range, and tags
 * to include and exclude. It also builds a readable summary of these values, and ToString returns
 * that summary.
 */
using System.Collections.Generic;
using System.Linq;

using VelriTro.Storage.Contract.Constant;
using VelriTro.Storage.Contract.Model.Storage;

namespace VelriTro.Engine.Model
{
    /// <summary>
    /// Filter applied to a link list: search text, online state, rating range and tags to include/exclude.
    /// </summary>
    public class SourceFilter
    {
        public SourceFilter(string search, OnlineState? onlineState, int ratingMin, int ratingMax,
            IEnumerable<Tag> inlcudeTags, IEnumerable<Tag> excludeTags)
        {
            Search = search;
            OnlineState = onlineState;
            RatingMin = ratingMin;
            RatingMax = ratingMax;
            // A null tag list becomes an empty list and null entries are dropped, so DisplayName
            // can read Count and t.Name without null checks.
            InlcudeTags = inlcudeTags == null ? new List<Tag>() : inlcudeTags.Where(t => t != null).ToList();
            ExcludeTags = excludeTags == null ? new List<Tag>() : excludeTags.Where(t => t != null).ToList();
        }

        public string Search { get; }

        public OnlineState? OnlineState { get; }

        public int RatingMin { get; }

        public int RatingMax { get; }

        public List<Tag> InlcudeTags { get; }

        public List<Tag> ExcludeTags { get; }

        /// <summary>Readable summary of the filter.</summary>
        public string DisplayName
        {
            get
            {
                List<string> parts = new List<string>();
                // Parts appear only when set, but the rating is always shown; e.g. search "news",
                // no state, range 1 to 5 and include tag "a" give "Search 'news'; Rating 1-5; With
                // a".
                if (!string.IsNullOrEmpty(Search)) parts.Add("Search '" + Search + "'");
                if (OnlineState != null) parts.Add("State " + OnlineState.Value);
                parts.Add("Rating " + RatingMin + "-" + RatingMax);
                if (InlcudeTags.Count > 0) parts.Add("With " + string.Join(", ", InlcudeTags.Select(t => t.Name)));
                if (ExcludeTags.Count > 0) parts.Add("Without " + string.Join(", ", ExcludeTags.Select(t => t.Name)));
                return string.Join("; ", parts);
            }
        }

        public override string ToString()
        {
            return DisplayName;
        }
    }
}
