// Replacement of the maker's WelmeLio framework (not served): written from the project's callers.
using WelmeLio.Core.Data.Model.Rationale;

namespace WelmeLio.Core.Data.Model.Interfaces
{
    /// <summary>A storage read through a cache in memory.</summary>
    public interface IStorageCache
    {
        CacheCounters Counters { get; }

        /// <summary>Forgets every cached item, so the next reads go to storage.</summary>
        void ClearCache();
    }
}
