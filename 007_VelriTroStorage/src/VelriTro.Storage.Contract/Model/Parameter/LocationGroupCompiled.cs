/*
 * Holds the criteria of a location group: folder and tag ID sets, optional date ranges, matching
 * online states and rating bounds. It can report whether any folder or tag is set.
 */
using System;
using System.Collections.Generic;
using VelriTro.Storage.Contract.Constant;
namespace VelriTro.Storage.Contract.Model.Parameter {
    public class LocationGroupCompiled {
        public string Name { get; set; }
        public HashSet<Guid> Folders { get; set; }
        public HashSet<Guid> Tags { get; set; }
        public DateTime? CreateStart { get; set; }
        public DateTime? CreateEnd { get; set; }
        public DateTime? LastClickStart { get; set; }
        public DateTime? LastClickEnd { get; set; }
        public DateTime? PublishStart { get; set; }
        public DateTime? PublishEnd { get; set; }

        public HashSet<OnlineState> StatesMatch { get; set; }
        public int RatingMin { get; set; }
        public int RatingMax { get; set; }

        /// <summary>
        /// A null set counts as empty. Date ranges, states and ratings do not count, so a group
        /// with only those set returns false.
        /// </summary>
        public bool HasLocations() {
            if (this.Folders != null && this.Folders.Count > 0)
                return true;
            if (this.Tags != null && this.Tags.Count > 0)
                return true;
            return false;
        }
    }
}
