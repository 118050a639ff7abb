using System;

using WelmeLio.Core.Architecture.Logging;
using WelmeLio.Core.Architecture.Logging.Extentions;
using WelmeLio.Core.Text.Serialisation.JSON;

using VelriTro.Storage.Contract.Constant;
using VelriTro.Storage.Contract.Model.Storage;

namespace VelriTro.Engine.Function.LocationMetaStore.Model;

/// <summary>
/// A location's meta record with its decoded layout.
/// </summary>
public class LocationMetaRef
{
    private readonly LocationMeta _locationMeta;
    private LocationLayout _layout;

    /// <summary>
    /// Fresh record for a location with no stored meta; its layout starts null.
    /// </summary>
    public LocationMetaRef(LocationType locationType, Guid locationID)
    {
        _locationMeta = new LocationMeta(locationType, locationID);
    }

    /// <summary>
    /// A stored layout that fails to decode is logged and left null, so the location falls back to
    /// the default layout instead of failing to load.
    /// </summary>
    public LocationMetaRef(LocationMeta locationMeta)
    {
        _locationMeta = locationMeta;

        if (locationMeta.HaveLayout)
        {
            try
            {
                _layout = JSON.Decode<LocationLayout>(locationMeta.Layout);
            }
            catch (Exception exError)
            {
                AppLog.Output.WriteError("Error reading location layout", "VelriTro Document", exError);
            }
        }
    }

    public LocationMeta Record => _locationMeta;

    public LocationType LocationType => _locationMeta.LocationType;

    public Guid LocationID => _locationMeta.LocationID;

    /// <summary>Stored layout of the location (null: none, the default applies).</summary>
    public LocationLayout Layout
    {
        get { return _layout; }
        set { _layout = value; }
    }

    /// <summary>True when there is something to store.</summary>
    public bool HaveRecord()
    {
        // Only the layout is stored, so a ref without one has nothing to save.
        return _layout != null;
    }

    /// <summary>Writes the layout into the record.</summary>
    public void UpdateRecord()
    {
        // A null layout writes null into the record rather than an encoded null.
        _locationMeta.Layout = _layout == null ? null : JSON.Encode(_layout);
    }
}
