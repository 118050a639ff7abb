/*
 * Keeps filers in an IVelriTroStorage, where each AutoFilerRef has a Guid ID and a name, and the
 * rule text is held as separate data under that ID. Entry IDs are the Guid in string form, and
 * ParseID turns them back before each storage call. Loading fetches the data and decodes it with
 * AutoFiler.FromString, logging decode errors and falling back to an empty filer. Saving writes
 * the encoded text back with UpdateData.
 */
using System;
using System.Collections.Generic;
using WelmeLio.Core.Architecture.Logging;
using WelmeLio.Core.Architecture.Logging.Extentions;
using VelriTro.Engine.Function.AutoFile;
using VelriTro.Engine.Function.AutoFilerStore.Interface;
using VelriTro.Engine.Function.AutoFilerStore.Model;
using VelriTro.Storage.Contract.Interface.Storage;
using VelriTro.Storage.Contract.Model.Other;

namespace VelriTro.Engine.Function.AutoFilerStore
{
    public class AutoFileStoreStorage : IAutoFileStore
    {
        private IVelriTroStorage _velriTroStorage;
        
        public AutoFileStoreStorage(IVelriTroStorage velriTroStorage)
        {
            _velriTroStorage = velriTroStorage;
        }

        public IVelriTroStorage Storage => _velriTroStorage;

        public IEnumerable<AutoFilerEntry> FetchAutoFilerEntrys()
        {
            // With no storage, the listing is empty; the other methods use the storage without
            // this check.
            if (_velriTroStorage == null)
            {
                yield break;
            }

            foreach (AutoFilerRef afrItem in _velriTroStorage.AutoFilerStorage.FetchAll())
            {
                yield return new AutoFilerEntry()
                {
                    ID = afrItem.ID.ToString(),
                    Name = afrItem.Name
                };
            }
        }

        public AutoFilerEntry FetchAutoFilerEntry(string filerID)
        {
            Guid? guidID = ParseID(filerID);
            // The ID is read as a Guid string, the form this store hands out, and the reference is
            // looked up by that Guid.
            AutoFilerRef afrItem = _velriTroStorage.AutoFilerStorage.GetItem(guidID.Value);
            if (afrItem != null)
            {
                return new AutoFilerEntry()
                {
                    ID = afrItem.ID.ToString(),
                    Name = afrItem.Name
                };
            }
            return null;
        }

        public void AddAutoFilerEntry(AutoFilerEntry autoFilerEntry)
        {
            AutoFilerRef afrItem = _velriTroStorage.AutoFilerStorage.AddItem(new AutoFilerRef()
            {
                Name = autoFilerEntry.Name
            });
            // The ID and name are copied from the stored reference, so the caller's entry carries
            // the ID the storage assigned.
            if (afrItem != null)
            {
                autoFilerEntry.ID = afrItem.ID.ToString();
                autoFilerEntry.Name = afrItem.Name;
            }
        }

        public AutoFilerEntry AddAutoFilerName(string name)
        {
            // An existing reference with the same name is reused, so calling this twice with one
            // name returns the same ID instead of adding a second reference.
            AutoFilerRef afrItem = _velriTroStorage.AutoFilerStorage.FindItem(name);
            if (afrItem == null)
            {
                afrItem = _velriTroStorage.AutoFilerStorage.AddItem(new AutoFilerRef() { Name = name });
            }
            if (afrItem != null)
            {
                return new AutoFilerEntry()
                {
                    ID = afrItem.ID.ToString(),
                    Name = afrItem.Name
                };
            }
            return null;
        }

        public void UpdateAutoFilerEntry(AutoFilerEntry autoFilerEntry)
        {
            Guid? guidID = ParseID(autoFilerEntry.ID);
            // Builds a reference from the entry's ID and current name and hands it to UpdateItem,
            // then copies that reference's ID and name back to the entry.
            AutoFilerRef afrItem = new AutoFilerRef()
            {
                ID = guidID.Value,
                Name = autoFilerEntry.Name
            };
            _velriTroStorage.AutoFilerStorage.UpdateItem(afrItem);
            if (afrItem != null)
            {
                autoFilerEntry.ID = afrItem.ID.ToString();
                autoFilerEntry.Name = afrItem.Name;
            }
        }

        public bool RemoveAutoFilerEntry(string filerID)
        {
            Guid? guidID = ParseID(filerID);
            AutoFilerRef afrItem = _velriTroStorage.AutoFilerStorage.GetItem(guidID.Value);
            if (afrItem != null)
            {
                _velriTroStorage.AutoFilerStorage.DeleteItem(afrItem);
                return true;
            }
            return false;
        }

        public AutoFiler LoadAutoFiler(string filerID)
        {
            Guid? guidID = ParseID(filerID);
            // The reference is checked first, so an unknown ID returns null, while an existing
            // reference with empty or undecodable data still gives an empty AutoFiler.
            if (_velriTroStorage.AutoFilerStorage.GetItem(guidID.Value) != null)
            {
                AutoFiler autoFiler = null;
                string strLoad = _velriTroStorage.AutoFilerStorage.FetchData(guidID.Value);

                if (!string.IsNullOrEmpty(strLoad))
                {
                    // Only decoding is wrapped; an error in FetchData itself is not caught here.
                    try
                    {
                        autoFiler = AutoFiler.FromString(strLoad);
                    }
                    catch (Exception ex)
                    {
                        AppLog.Output.WriteError("Error opening filer rules", "VelriTro Document", ex);
                    }
                }

                if (autoFiler == null)
                {
                    autoFiler = new AutoFiler();
                }

                return autoFiler;
            }
            return null;
        }

        public void SaveAutoFiler(string filerID, AutoFiler autoFiler)
        {
            Guid? guidID = ParseID(filerID);
            // Encoding with reset marks the filer as saved before the data is written.
            string strConvert = AutoFiler.ToString(autoFiler, true);
            _velriTroStorage.AutoFilerStorage.UpdateData(guidID.Value, strConvert);
        }

        private Guid? ParseID(string filerID)
        {
            // A string that is not a Guid gives null.
            if (Guid.TryParse(filerID, out Guid guid))
            {
                return guid;
            }
            return null;
        }
    }
}
