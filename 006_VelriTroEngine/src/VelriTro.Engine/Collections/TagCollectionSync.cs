using System;
using WelmeLio.Core.Data.Model.Structure;
using VelriTro.Engine.Shared;
using VelriTro.Storage.Contract.Model.Storage;

namespace VelriTro.Engine.Collections
{
    /// <summary>
    /// Tags collection is responsible for maintaining a synced collecion of tags based on storage provider.
    /// </summary>
    public class TagCollectionSync : NamedItemCollection<Guid, Tag>
    {
        /// <summary>
        /// Default constructor
        /// </summary>
        public TagCollectionSync()
        {
        }


        /// <summary>
        /// Implementation for creating an item based on a name.
        /// </summary>
        /// <param name="strName">Name of the tag</param>
        /// <returns></returns>
        protected override Tag CreateItem(string strName)
        {
            return Tag.Create(strName, DisplayColorCollection.Instance.GetRandomColor());
        }


        /// <summary>
        /// Implementation that allows item to be edited without reordering the collection.
        /// </summary>
        /// <param name="item">Item which was changed</param>
        /// <param name="strChangedProperty">Property which was change, unspecified means a whole set of properties were edited or a single property wasn't fully described to the collection.</param>
        /// <returns>Whether the object was edited, true is success, false did not conform to properties to use only edit functionality.</returns>
        protected override bool OnEntryEdited(Tag item, string strChangedProperty)
        {
            // Only Name and DisplayColor edits are handled in place. Any other property, or null,
            // returns false. The match is exact and case-sensitive.
            if (strChangedProperty == "Name" || strChangedProperty == "DisplayColor")
                return true;
            return false;
        }
    }
}
