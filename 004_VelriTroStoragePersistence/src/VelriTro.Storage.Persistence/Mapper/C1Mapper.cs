using System;
using VelriTro.Storage.Contract.Interface.Common;
using VelriTro.Storage.Contract.Model.Composite;
using VelriTro.Storage.Contract.Model.Other;
using VelriTro.Storage.Contract.Model.Storage;
using VelriTro.Storage.Persistence.Model.Table;
using VelriTro.Storage.Persistence.Model.View;

namespace VelriTro.Storage.Persistence.Mapper
{
    /// <summary>
    /// Map from entities in this project to objects in the specified contract project
    /// </summary>
    internal static class LocationMetaMapper
    {
        /// <summary>
        /// Convert a LocationMetaEntity into a LocationMeta object.
        /// </summary>
        /// <param name="entity">The entity to convert</param>
        /// <returns>the newly populated LocationMeta</returns>
        internal static LocationMeta ToDTO(this LocationMetaEntity entity)
        {
            // This is an extension method, so calling entity.ToDTO() on a null entity does not
            // throw and yields null.
            if (entity == null)
            {
                return null;
            }

            // LocationType and LocationID go through the constructor. UpdateDTO copies only
            // Layout, so a LocationMeta's key is set once here.
            return UpdateDTO(entity, new LocationMeta(entity.LocationType, entity.LocationID));
        }

        /// <summary>
        /// Get a LocationMeta object with the values from a LocationMetaEntity.
        /// </summary>
        /// <param name="entity">The entity to pull the values from</param>
        /// <param name="dto">The object to populate</param>
        /// <returns>the LocationMeta object that was populated</returns>
        internal static LocationMeta UpdateDTO(this LocationMetaEntity entity, LocationMeta dto)
        {
            // A null entity returns null and leaves dto untouched.
            if (entity == null)
            {
                return null;
            }

            dto.Layout = entity.Layout;
            return dto;
        }

        /// <summary>
        /// Convert a LocationMeta object into a LocationMetaEntity.
        /// </summary>
        /// <param name="dto">The LocationMeta object to pull the values from</param>
        /// <returns>the newly populated LocationMetaEntity</returns>
        internal static LocationMetaEntity ToEntity(this LocationMeta dto)
        {
            // dto must not be null. DateCreated takes the local time at conversion, not a value
            // from dto.
            LocationMetaEntity result = new LocationMetaEntity
            {
                LocationType = dto.LocationType,
                LocationID = dto.LocationID,
                DateCreated = DateTime.Now
            };
            return UpdateEntity(dto, result);
        }

        /// <summary>
        /// Get a LocationMetaEntity with the values from a LocationMeta object.
        /// </summary>
        /// <param name="dto">The LocationMeta object to pull the values from</param>
        /// <param name="entity">The entity to populate</param>
        /// <returns>the newly populated LocationMetaEntity</returns>
        internal static LocationMetaEntity UpdateEntity(this LocationMeta dto, LocationMetaEntity entity)
        {
            // Only Layout is copied, so updating an existing entity keeps its LocationType,
            // LocationID and DateCreated.
            entity.Layout = dto.Layout;
            return entity;
        }
    }

    /// <summary>
    /// Map from entities in this project to objects in the specified Common Contract file
    /// </summary>
    internal static class LocationGroupMapper
    {
        /// <summary>
        /// Convert a LocationGroupEntity into a LocationGroup object.
        /// </summary>
        /// <param name="entity">The entity to convert</param>
        /// <returns>the newly populated LocationGroup</returns>
        internal static LocationGroupRef ToDTO(LocationGroupEntity entity)
        {
            // These are not extension methods and must be called through LocationGroupMapper. A
            // null entity yields null.
            if (entity == null)
            {
                return null;
            }

            return UpdateDTO(entity, new LocationGroupRef());
        }

        /// <summary>
        /// Get a LocationGroup object with the values from a LocationGroupEntity.
        /// </summary>
        /// <param name="entity">The entity to pull the values from</param>
        /// <param name="dto">The object to populate</param>
        /// <returns>the LocationGroup object that was populated</returns>
        internal static LocationGroupRef UpdateDTO(LocationGroupEntity entity, LocationGroupRef dto)
        {
            // A null entity returns null and leaves dto untouched.
            if (entity == null)
            {
                return null;
            }

            dto.ID = entity.ID;
            dto.Name = entity.Name;
            return dto;
        }

        /// <summary>
        /// Convert a LocationGroup object into a LocationGroupEntity.
        /// </summary>
        /// <param name="dto">The LocationGroup object to pull the values from</param>
        /// <returns>the newly populated LocationGroupEntity</returns>
        internal static LocationGroupEntity ToEntity(LocationGroupRef dto)
        {
            // dto must not be null. A new ID is generated and dto.ID is never read, so callers
            // must take the ID from the returned entity.
            LocationGroupEntity result = new LocationGroupEntity
            {
                ID = Guid.NewGuid(),
                DateCreated = DateTime.Now
            };
            return UpdateEntity(dto, result);
        }

        /// <summary>
        /// Get a LocationGroupEntity with the values from a LocationGroup object.
        /// </summary>
        /// <param name="dto">The LocationGroup object to pull the values from</param>
        /// <param name="entity">The entity to populate</param>
        /// <returns>the newly populated LocationGroupEntity</returns>
        internal static LocationGroupEntity UpdateEntity(LocationGroupRef dto, LocationGroupEntity entity)
        {
            // Only Name is copied, so an existing entity keeps its ID and DateCreated.
            entity.Name = dto.Name;
            return entity;
        }
    }

    /// <summary>
    /// Map from entities in this project to objects in the specified Common Contract file
    /// </summary>
    internal static class AutoFilerMapper
    {
        /// <summary>
        /// Convert a AutoFilerEntity into a AutoFiler object.
        /// </summary>
        /// <param name="entity">The entity to convert</param>
        /// <returns>the newly populated AutoFiler</returns>
        internal static AutoFilerRef ToDTO(AutoFilerEntity entity)
        {
            // A null entity yields null.
            if (entity == null)
            {
                return null;
            }

            return UpdateDTO(entity, new AutoFilerRef());
        }

        /// <summary>
        /// Get a AutoFiler object with the values from a AutoFilerEntity.
        /// </summary>
        /// <param name="entity">The entity to pull the values from</param>
        /// <param name="dto">The object to populate</param>
        /// <returns>the AutoFiler object that was populated</returns>
        internal static AutoFilerRef UpdateDTO(AutoFilerEntity entity, AutoFilerRef dto)
        {
            // A null entity returns null and leaves dto untouched.
            if (entity == null)
            {
                return null;
            }

            dto.ID = entity.ID;
            dto.Name = entity.Name;
            return dto;
        }

        /// <summary>
        /// Convert a AutoFiler object into a AutoFilerEntity.
        /// </summary>
        /// <param name="dto">The AutoFiler object to pull the values from</param>
        /// <returns>the newly populated AutoFilerEntity</returns>
        internal static AutoFilerEntity ToEntity(AutoFilerRef dto)
        {
            // dto must not be null. A new ID is generated and dto.ID is ignored, so the returned
            // entity holds the only valid ID.
            AutoFilerEntity result = new AutoFilerEntity
            {
                ID = Guid.NewGuid(),
                DateCreated = DateTime.Now
            };
            return UpdateEntity(dto, result);
        }

        /// <summary>
        /// Get a AutoFilerEntity with the values from a AutoFiler object.
        /// </summary>
        /// <param name="dto">The AutoFiler object to pull the values from</param>
        /// <param name="entity">The entity to populate</param>
        /// <returns>the newly populated AutoFilerEntity</returns>
        internal static AutoFilerEntity UpdateEntity(AutoFilerRef dto, AutoFilerEntity entity)
        {
            // Only Name is copied, so an existing entity keeps its ID and DateCreated.
            entity.Name = dto.Name;
            return entity;
        }
    }


    /// <summary>
    /// Map from entities in this project to objects in the specified CRU contract
    /// </summary>
    internal static class LocationActiveMapper
    {
        /// <summary>
        /// Convert a LocationActiveEntity into a LocationActive object.
        /// </summary>
        /// <param name="entity">The entity to convert</param>
        /// <returns>the newly populated LocationActive</returns>
        internal static LocationActive ToDTO(LocationActiveEntity entity)
        {
            // FolderID is the key and goes through the constructor. UpdateDTO does not touch it.
            if (entity == null)
            {
                return null;
            }
            return UpdateDTO(entity, new LocationActive(entity.FolderID));
        }

        /// <summary>
        /// Get a LocationActive object with the values from a LocationActiveEntity.
        /// </summary>
        /// <param name="entity">The entity to pull the values from</param>
        /// <param name="dto">The object to populate</param>
        /// <returns>the LocationActive object that was populated</returns>
        internal static LocationActive UpdateDTO(LocationActiveEntity entity, LocationActive dto)
        {
            // A null entity returns null and leaves dto untouched.
            if (entity == null)
            {
                return null;
            }
            dto.SourceType = entity.SourceType;
            dto.SourcePath = entity.SourcePath;
            dto.Configuration = entity.Configuration;
            dto.LastChecked = entity.LastChecked;
            dto.NextCheck = entity.NextCheck;
            dto.SourceStatus = entity.SourceStatus;
            return dto;
        }

        /// <summary>
        /// Convert a LocationActive object into a LocationActiveEntity.
        /// </summary>
        /// <param name="dto">The LocationActive object to pull the values from</param>
        /// <returns>the newly populated LocationActiveEntity</returns>
        internal static LocationActiveEntity ToEntity(LocationActive dto)
        {
            // dto must not be null. DateCreated takes the local time at conversion.
            LocationActiveEntity result = new LocationActiveEntity
            {
                FolderID = dto.FolderID,
                DateCreated = DateTime.Now
            };
            return UpdateEntity(dto, result);
        }

        /// <summary>
        /// Get a LocationActiveEntity with the values from a LocationActive object.
        /// </summary>
        /// <param name="dto">The LocationActive object to pull the values from</param>
        /// <param name="entity">The entity to populate</param>
        /// <returns>the newly populated LocationActiveEntity</returns>
        internal static LocationActiveEntity UpdateEntity(LocationActive dto, LocationActiveEntity entity)
        {

            // Every field except FolderID and DateCreated is copied, so updating an existing
            // entity keeps its key and creation time.
            entity.SourceType = dto.SourceType;
            entity.SourcePath = dto.SourcePath;
            entity.Configuration = dto.Configuration;
            entity.LastChecked = dto.LastChecked;
            entity.NextCheck = dto.NextCheck;
            entity.SourceStatus = dto.SourceStatus;
            return entity;
        }
    }

    /// <summary>
    /// Map from entities in this project to objects in the Common contract.
    /// </summary>
    internal static class TagViewMapper
    {
        /// <summary>
        /// Convert a TagViewConstruct into a TagView object.
        /// </summary>
        /// <param name="entity">The entity to pull the values from</param>
        /// <returns>the newly populated TagView</returns>
        internal static TagView ToDTO(TagViewConstruct entity)
        {
            // Read-only mapping: views only become DTOs, so there is no ToEntity here. A null
            // construct yields null.
            if (entity == null)
            {
                return null;
            }

            return UpdateDTO(entity, new TagView());
        }

        /// <summary>
        /// Get a TagView object with the values from a TagViewConstruct.
        /// </summary>
        /// <param name="entity">The entity to pull the values from</param>
        /// <param name="dto">The object to populate</param>
        /// <returns>the TagView object that was populated</returns>
        internal static TagView UpdateDTO(TagViewConstruct entity, TagView dto)
        {
            if (entity == null)
            {
                return null;
            }

            dto.ID = entity.ID;
            dto.Name = entity.Name;
            dto.DisplayColor = entity.DisplayColor;
            dto.LinkCount = entity.LinkCount;
            return dto;
        }
    }

    /// <summary>
    /// Map from entities in this project to objects in the Common contract.
    /// </summary>
    internal static class FolderViewMapper
    {
        /// <summary>
        /// Convert a FolderViewConstruct into a FolderView object.
        /// </summary>
        /// <param name="entity">The entity to pull the values from</param>
        /// <returns>the newly populated FolderView</returns>
        internal static FolderView ToDTO(FolderViewConstruct entity)
        {
            // Read-only mapping: views only become DTOs, so there is no ToEntity here. A null
            // construct yields null.
            if (entity == null)
            {
                return null;
            }

            return UpdateDTO(entity, new FolderView());
        }

        /// <summary>
        /// Get a FolderView object with the values from a FolderViewConstruct.
        /// </summary>
        /// <param name="entity">The entity to pull the values from</param>
        /// <param name="dto">The object to populate</param>
        /// <returns>the FolderView object that was populated</returns>
        internal static FolderView UpdateDTO(FolderViewConstruct entity, FolderView dto)
        {
            if (entity == null)
            {
                return null;
            }

            dto.ID = entity.ID;
            dto.ParentID = entity.ParentID;
            dto.Name = entity.Name;
            dto.Depth = entity.Depth;
            dto.IsActive = entity.IsActive;
            dto.SourceStatus = entity.SourceStatus;
            // LinkCount is converted to int for the view.
            dto.LinkCount = (int)entity.LinkCount;
            return dto;
        }
    }
}
