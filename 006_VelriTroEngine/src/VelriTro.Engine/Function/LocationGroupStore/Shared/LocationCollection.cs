using System;
using System.Linq;
using WelmeLio.Core.Collections;
using VelriTro.Engine.Function.LocationGroupStore.Model;

namespace VelriTro.Engine.Function.LocationGroupStore.Shared
{
    /// <summary>
    /// Implements a collection of locations, only of file paths greatly sorted on comparison of locations.
    /// </summary>
    public class LocationCollection : SyncableSorted<string>
    {
        /// <summary>
        /// The owning group is told of every change made to this collection.
        /// </summary>
        private readonly LocationGroup _locationGroup;

        /// <summary>
        /// Constructs a Location collection.
        /// </summary>
        internal LocationCollection(LocationGroup locationGroup) : base(StringComparer.Ordinal)
        {
            _locationGroup = locationGroup;
        }


        /// <summary>
        /// Constructs a Location collection, copies base information from another collection, hence all comparison, events and other things are copied.
        /// </summary>
        /// <param name="collectionCopy">Collection to copy from</param>
        internal LocationCollection(LocationGroup locationGroup, LocationCollection collectionCopy) : base(collectionCopy, StringComparer.Ordinal)
        {
            _locationGroup = locationGroup;
        }


        /// <summary>
        /// Inherited tod provide notification of changes.
        /// </summary>
        /// <param name="changeAction">Bext effort operation, not a garauntee, can be SET, although thats very unlikely.</param>
        /// <param name="intIndex">Index the change occured, may not be reliable*, this can change based on multiple changes, as events fire in order, but set might occur twice, and index may be stale. If unsure handle Reset change.</param>
        protected override void OnCollectionChanged(WelmeLio.Core.Collections.Events.CollectionChangeAction changeAction, int intIndex)
        {
            // The owning group is notified before the base handling runs, so it sees each change
            // first.
            _locationGroup.OnContainerChange(this, changeAction, intIndex);
            base.OnCollectionChanged(changeAction, intIndex);
        }


        /// <summary>
        /// Resets the changes for this container
        /// </summary>
        /// <returns></returns>
        internal int ResetChanges()
        {
            // Exposes the base ChangeCountReset within the assembly only, returning its value
            // unchanged.
            return ChangeCountReset();
        }
    }
}
