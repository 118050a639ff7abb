// Replacement of the maker's WelmeLio framework (not served): written from the project's callers.
using System.Threading;

namespace WelmeLio.Core.Data.Model.Rationale
{
    /// <summary>How often a storage cache answered from memory and how often it had to read storage.</summary>
    public class CacheCounters
    {
        private long _lHits;
        private long _lMisses;

        public long Hits => Interlocked.Read(ref _lHits);

        public long Misses => Interlocked.Read(ref _lMisses);

        public void Hit()
        {
            Interlocked.Increment(ref _lHits);
        }

        public void Miss()
        {
            Interlocked.Increment(ref _lMisses);
        }
    }
}
