/*
 * Loads an active-location record by Guid and saves one, returning a bool.
 */
using System;

using VelriTro.Engine.AsyncOperation.OnlineCheck.Extras;
using VelriTro.Engine.Function.LocationActiveStore.Model;

namespace VelriTro.Engine.Function.LocationActiveStore.Interface
{
  public interface ILocationActiveStore
  {
    // Methods
    LocationActiveRef LoadLocationActive(Guid activeID);

    bool SaveLocationActive(LocationActiveRef locationActive);
  }
}
