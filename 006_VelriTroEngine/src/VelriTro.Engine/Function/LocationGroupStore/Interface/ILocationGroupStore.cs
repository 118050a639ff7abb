/*
 * Persistent store of location groups keyed by Guid. Entries can be listed, fetched, added (from
 * an entry or from just a name, which returns the new entry), updated, and removed with a bool
 * result. The LocationGroup itself is loaded and saved under the same Guid.
 */
using System;
using System.Collections.Generic;

using VelriTro.Engine.Function.LocationGroupStore.Model;

namespace VelriTro.Engine.Function.LocationGroupStore.Interface
{
  public interface ILocationGroupStore
  {
    IEnumerable<LocationGroupEntry> FetchLocationGroupEntrys();
    LocationGroupEntry FetchLocationGroupEntry(Guid groupID);
    void AddLocationGroupEntry(LocationGroupEntry locationGroupEntry);
    LocationGroupEntry AddLocationGroupName(string name);
    void UpdateLocationGroupEntry(LocationGroupEntry locationGroupEntry);
    bool RemoveLocationGroupEntry(Guid groupID);
    LocationGroup LoadLocationGroup(Guid groupID);
    void SaveLocationGroup(Guid groupID, LocationGroup locationGroup);
  }
}
