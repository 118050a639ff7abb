using System;
using System.Collections.Generic;
using System.Linq;
using WelmeLio.Core.Architecture.Logging;
using WelmeLio.Core.Architecture.Logging.Extentions;
using VelriTro.Engine.Function.LocationGroupStore.Interface;
using VelriTro.Engine.Function.LocationGroupStore.Model;
using VelriTro.Storage.Contract.Interface.Storage;
using VelriTro.Storage.Contract.Model.Other;

namespace VelriTro.Engine.Function.LocationGroupStore
{
    /// <summary>
    /// Implements functionality for stroring location group store in a storage service.
    /// </summary>
    public class LocationGroupStoreStorage : ILocationGroupStore
    {
        private IVelriTroStorage _velriTroStorage;

        /// <summary>
        /// Initalises the location group store with the specific storage service to use.
        /// </summary>
        /// <param name="velriTroStorage">Storage service to intiliase with, this service will be assume capable of storing.</param>
        public LocationGroupStoreStorage(IVelriTroStorage velriTroStorage)
        {
            _velriTroStorage = velriTroStorage;
        }

        /// <summary>
        /// Provides currently used storage reverence
        /// </summary>
        public IVelriTroStorage Storage => _velriTroStorage;


        /// <summary>
        /// Fetches all location group entries
        /// </summary>
        /// <returns></returns>
        public IEnumerable<LocationGroupEntry> FetchLocationGroupEntrys()
        {
            // Because this is an iterator, the check runs on the first MoveNext, not at the call.
            // With no storage the sequence is empty rather than throwing.
            if (_velriTroStorage == null)
                yield break;

            foreach (var item in _velriTroStorage.LocationGroupStorage.FetchAll())
            {
                // Only ID and Name are copied. Each enumeration queries storage again.
                yield return new LocationGroupEntry() { ID = item.ID, Name = item.Name };
            }
        }

        /// <summary>
        /// Fetches a specific location group based on the id.
        /// </summary>
        /// <param name="groupID">ID of the group to load</param>
        /// <returns>Location group entry</returns>
        public LocationGroupEntry FetchLocationGroupEntry(Guid groupID)
        {
            // GetItem giving null for an unknown id makes this method return null.
            LocationGroupRef result = _velriTroStorage.LocationGroupStorage.GetItem(groupID);
            if (result != null)
                return new LocationGroupEntry() { ID = result.ID, Name = result.Name };

            return null;
        }

        /// <summary>
        /// Adds a location group entry to the storage service.
        /// </summary>
        /// <param name="locationGroupEntry">Location group entry to intialise.</param>
        public void AddLocationGroupEntry(LocationGroupEntry locationGroupEntry)
        {
            // The entry's own ID is not passed; storage assigns it. The entry is updated in place
            // only when AddItem returns an item, otherwise it is left unchanged.
            var locationGroupNew = _velriTroStorage.LocationGroupStorage.AddItem(new LocationGroupRef() { Name = locationGroupEntry.Name });
            if (locationGroupNew != null)
            {
                locationGroupEntry.ID = locationGroupNew.ID;
                locationGroupEntry.Name = locationGroupNew.Name;
            }
        }

        /// <summary>
        /// Add's a location group based on a name, data may be assisgned later.
        /// </summary>
        /// <param name="name">Name of the new or existing item to add</param>
        /// <returns>A location group entry that will be a referense to the item found</returns>
        public LocationGroupEntry AddLocationGroupName(string name)
        {
            // Find-or-add by name, so an existing group is reused rather than duplicated. Null is
            // returned only when neither the find nor the add yields an item.
            var locationGroupRef = _velriTroStorage.LocationGroupStorage.FindItem(name);
            if (locationGroupRef == null)
                 locationGroupRef = _velriTroStorage.LocationGroupStorage.AddItem(new LocationGroupRef() { Name = name });
            if (locationGroupRef != null)
                return new LocationGroupEntry() { ID = locationGroupRef.ID, Name = locationGroupRef.Name };

            return null;
        }

        /// <summary>
        /// Updates a location group entry should it be needed.
        /// </summary>
        /// <param name="locationGroupEntry">Entry to update</param>
        public void UpdateLocationGroupEntry(LocationGroupEntry locationGroupEntry)
        {
            // ID and Name are copied back from the same object given to UpdateItem, so the entry
            // reflects whatever UpdateItem sets on it.
            var result = new LocationGroupRef() { ID = locationGroupEntry.ID, Name = locationGroupEntry.Name };
            _velriTroStorage.LocationGroupStorage.UpdateItem(result);
            if (result != null)
            {
                locationGroupEntry.ID = result.ID;
                locationGroupEntry.Name = result.Name;
            }
        }

        /// <summary>
        /// Removes a location group entry.
        /// </summary>
        /// <param name="groupID">ID of the group to remove</param>
        /// <returns>True, on success, false otherwise.</returns>
        public bool RemoveLocationGroupEntry(Guid groupID)
        {
            // Checking first means an unknown id returns false without calling DeleteItem.
            var result = _velriTroStorage.LocationGroupStorage.GetItem(groupID);
            if (result != null)
            {
                _velriTroStorage.LocationGroupStorage.DeleteItem(result);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Loads a location group from the storage service.
        /// </summary>
        /// <param name="groupID">ID of the location to load.</param>
        /// <returns></returns>
        public LocationGroup LoadLocationGroup(Guid groupID)
        {
            // An unknown id returns null. A known id always returns a group, even with no stored
            // data.
            LocationGroupRef groupStorageRef = _velriTroStorage.LocationGroupStorage.GetItem(groupID);
            if (groupStorageRef != null)
            {
                LocationGroup locationGroup = null;
                var data = _velriTroStorage.LocationGroupStorage.FetchData(groupID);
                if (!string.IsNullOrEmpty(data))
                {
                    try
                    {
                        // A parse failure is logged and not rethrown, so a corrupt resource loads
                        // as an empty group.
                        locationGroup = LocationGroup.FromString(data);
                    }
                    catch (Exception ex)
                    {
                        AppLog.Output.WriteError("Error opening group", "VelriTro Document", ex);
                    }
                }
                if (locationGroup == null)
                    locationGroup = new LocationGroup();

                // These settings are only locally used, not stored within the resource.

                locationGroup.ID = groupStorageRef.ID;
                // ID and Name always come from the storage reference, overriding anything in the
                // parsed data.
                locationGroup.Name = groupStorageRef.Name;
                return locationGroup;
            }
            return null;
        }


        /// <summary>
        ///  Saves a location group to storage.
        /// </summary>
        /// <param name="groupID">ID of group to save ti </param>
        /// <param name="locationGroup">Location group data to save.</param>
        public void SaveLocationGroup(Guid groupID, LocationGroup locationGroup)
        {
            // The ID comes from groupID and the name from locationGroup; locationGroup.ID is not
            // used here.
            var groupStorageRef = new LocationGroupRef() { ID = groupID, Name = locationGroup.Name };
            _velriTroStorage.LocationGroupStorage.UpdateItem(groupStorageRef);

            string data = LocationGroup.ToString(locationGroup, true);

            // The reference is updated before the data, so if this call fails the name change has
            // already been stored.
            _velriTroStorage.LocationGroupStorage.UpdateData(groupID, data);
        }
    }
}
