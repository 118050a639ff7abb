/*
 * Carries list filter criteria with no behavior of its own: search text, an optional online state,
 * rating bounds, and tag IDs to include or exclude.
 */
using System;
using VelriTro.Storage.Contract.Constant;
using WelmeLio.Core.Common;
namespace VelriTro.Storage.Contract.Model.Parameter {
    public class ListFilterQP {
        public string Search { get; set; }
        public OnlineState? OnlineState { get; set; }
        public int RatingMin { get; set; }
        public int RatingMax { get; set; }
        public Guid[] InlcudeTags { get; set; }
        public Guid[] ExcludeTags { get; set; }
    }
}
