/*
 * Loads and saves a location's meta record, which holds its layout as JSON, through the document
 * storage's location meta table, keyed by location type and ID. The load wraps the row in a
 * LocationMetaRef that decodes the layout. The save writes the layout back into the record, then
 * adds, updates or deletes the row.
 */
using System;

using VelriTro.Engine.Function.LocationMetaStore.Interface;
using VelriTro.Engine.Function.LocationMetaStore.Model;
using VelriTro.Storage.Contract.Constant;
using VelriTro.Storage.Contract.Interface.Storage;
using VelriTro.Storage.Contract.Model.Storage;

namespace VelriTro.Engine.Function.LocationMetaStore;

/// <summary>
/// Location meta (layouts) kept in the document's location meta storage.
/// </summary>
public class LocationMetaStoreStorage : ILocationMetaStore
{
    private readonly IVelriTroStorage _velriTroStorage;

    public LocationMetaStoreStorage(IVelriTroStorage velriTroStorage)
    {
        _velriTroStorage = velriTroStorage;
    }

    public IVelriTroStorage Storage => _velriTroStorage;

    /// <summary>
    /// Never returns null: when no row is stored, it returns an empty ref for the same key, with a
    /// null layout.
    /// </summary>
    public LocationMetaRef LoadLocationMeta(LocationType locationType, Guid activeID)
    {
        LocationMeta locationMeta = _velriTroStorage.LocationMetaStorage.GetItem(locationType, activeID);

        return locationMeta != null
            ? new LocationMetaRef(locationMeta)
            : new LocationMetaRef(locationType, activeID);
    }

    public bool SaveLocationMeta(LocationMetaRef locationMeta)
    {
        // Must run first, so the record written below carries the current layout, or null when it
        // has none.
        locationMeta.UpdateRecord();

        if (locationMeta.HaveRecord())
        {
            // The stored row decides between insert and update, so a ref built from scratch can
            // still overwrite a row saved since it was loaded.
            LocationMeta existing = _velriTroStorage.LocationMetaStorage.GetItem(locationMeta.LocationType, locationMeta.LocationID);
            if (existing == null)
            {
                _velriTroStorage.LocationMetaStorage.AddItem(locationMeta.Record);
            }
            else
            {
                _velriTroStorage.LocationMetaStorage.UpdateItem(locationMeta.Record);
            }

            return true;
        }

        // With no layout, nothing is kept: any stored row is removed. False here means nothing was
        // stored, not an error.
        _velriTroStorage.LocationMetaStorage.DeleteByID(locationMeta.LocationType, locationMeta.LocationID);
        return false;
    }

    /// <summary>Stored layout of the location, null when it has none.</summary>
    public LocationLayout LoadLocationLayout(LocationType locationType, Guid locationID)
    {
        // Also null when the stored JSON could not be decoded; LocationMetaRef logs that error
        // instead of throwing.
        return LoadLocationMeta(locationType, locationID).Layout;
    }

    /// <summary>Stores the location's layout (null removes it).</summary>
    public bool SaveLocationLayout(LocationType locationType, Guid locationID, LocationLayout locationLayout)
    {
        // Loads, replaces and saves, so passing null reaches the delete branch of
        // SaveLocationMeta.
        LocationMetaRef locationMeta = LoadLocationMeta(locationType, locationID);
        locationMeta.Layout = locationLayout;

        return SaveLocationMeta(locationMeta);
    }
}
