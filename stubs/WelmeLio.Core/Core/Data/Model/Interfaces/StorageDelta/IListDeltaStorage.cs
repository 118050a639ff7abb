// Replacement of the maker's WelmeLio framework (not served): written from the project's callers.
using System.Collections.Generic;
using WelmeLio.Core.Data.Model.Common;

namespace WelmeLio.Core.Data.Model.Interfaces.StorageDelta
{
    /// <summary>A list read whole or as the items changed since the monitor's last read.</summary>
    public interface IListDeltaStorage<TKey, T>
    {
        IEnumerable<TKey> FetchAllIDs();

        IEnumerable<T> FetchAll(DeltaMonitor deltaMonitor);
    }
}
