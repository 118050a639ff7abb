using System;

namespace VelriTro.Engine.Function.LocationMetaStore.Interface;

/// <summary>
/// Defines persistence for location navigation metadata and current selection.
/// </summary>
public interface ILocationMetaStore
{
    /// <summary>
    /// Loads the persisted navigation metadata for the specified context and reference.
    /// </summary>
    Model.LocationMetaRef LoadLocationMeta(Storage.Contract.Constant.LocationType locationType, Guid activeID);

    /// <summary>
    /// Saves the supplied navigation metadata state.
    /// </summary>
    bool SaveLocationMeta(Model.LocationMetaRef locationMeta);
}
