/*
 * Persistent store of auto-filers keyed by a string filer ID. Entries can be listed, fetched,
 * added (from an entry or from just a name, which returns the new entry), updated, and removed
 * with a bool result. The AutoFiler itself is loaded and saved under the same ID.
 */
using System.Collections.Generic;

using VelriTro.Engine.Function.AutoFile;
using VelriTro.Engine.Function.AutoFilerStore.Model;

namespace VelriTro.Engine.Function.AutoFilerStore.Interface
{
  public interface IAutoFileStore
  {
    #region Methods

    IEnumerable<AutoFilerEntry> FetchAutoFilerEntrys();
    AutoFilerEntry FetchAutoFilerEntry(string filerID);
    void AddAutoFilerEntry(AutoFilerEntry autoFilerEntry);
    AutoFilerEntry AddAutoFilerName(string name);
    void UpdateAutoFilerEntry(AutoFilerEntry autoFilerEntry);
    bool RemoveAutoFilerEntry(string filerID);
    AutoFiler LoadAutoFiler(string filerID);
    void SaveAutoFiler(string filerID, AutoFiler autoFiler);

    #endregion Methods
  }
}
