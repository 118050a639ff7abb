/*
 * Bridges LocationActiveRef wrappers and the storage's LocationActiveStorage, loading records by
 * ID or by feed URL and writing them back on save. Saving first rebuilds the record from the
 * wrapper's config. It then updates the stored item when the record is complete and deletes it
 * otherwise.
 */
using System.Collections.Generic;
using WelmeLio.Core.Text.Serialisation.JSON;
using VelriTro.Engine.Function.LocationActiveStore.Interface;
using VelriTro.Engine.Function.LocationActiveStore.Model;
using VelriTro.Engine.Navigation;
using VelriTro.Storage.Contract.Interface.Storage;
using VelriTro.Storage.Contract.Model.Storage;

namespace VelriTro.Engine.Function.LocationActiveStore
{
    public class LocationActiveStoreStorage : ILocationActiveStore
    {
        private IVelriTroStorage _velriTroStorage;

        public LocationActiveStoreStorage(IVelriTroStorage velriTroStorage)
        {
            _velriTroStorage = velriTroStorage;
        }

        public IVelriTroStorage Storage
        {
            get { return _velriTroStorage; }
        }

        /// <summary>
        /// When no stored item matches the ID, returns a wrapper around a fresh blank record with
        /// that ID, so the result is never null.
        /// </summary>
        public LocationActiveRef LoadLocationActive(System.Guid activeID)
        {
            LocationActiveRef larReturn;

            LocationActive lActive = _velriTroStorage.LocationActiveStorage.GetItem(activeID);

            if (lActive != null) larReturn = new LocationActiveRef(lActive);
            else larReturn = new LocationActiveRef(activeID);

            return larReturn;
        }

        /// <summary>
        /// Deferred iterator: FetchByUrl runs only when enumeration begins, and each match is
        /// wrapped as it is yielded.
        /// </summary>
        public IEnumerable<LocationActiveRef> LoadLocationActive(string feedUrl)
        {
            foreach (LocationActive lActive in _velriTroStorage.LocationActiveStorage.FetchByUrl(feedUrl))
            {
                yield return new LocationActiveRef(lActive);
            }
        }

        public bool SaveLocationActive(LocationActiveRef activeConfig)
        {
            bool bReturn = false;

            // Must run before HaveRecord so the check sees the record rebuilt from the current
            // config; a null config blanks the record, which then takes the delete branch and
            // returns false.
            activeConfig.UpdateRecord();

            if (activeConfig.HaveRecord() == true)
            {
                _velriTroStorage.LocationActiveStorage.UpdateItem(activeConfig.Record);
                bReturn = true;
            }
            else _velriTroStorage.LocationActiveStorage.DeleteItem(activeConfig.Record);
            return bReturn;
        }
    }
}
