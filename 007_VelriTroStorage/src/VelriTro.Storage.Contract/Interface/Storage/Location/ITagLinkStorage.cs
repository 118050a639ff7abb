using System;
using System.Collections.Generic;
using VelriTro.Storage.Contract.Model.Storage;

namespace VelriTro.Storage.Contract.Interface.Storage.Location
{
    /// <summary>
    /// The tags a page (link) carries.
    /// </summary>
    public interface ITagLinkStorage
    {
        IEnumerable<Guid> FetchTagIDs(long lngPageID);
        IEnumerable<Tag> FetchTags(long lngPageID);

        /// <summary>
        /// Tags the page with each tag of enumTags. With reset, the page also loses every tag not in
        /// enumTags (the list becomes the page's tags); without, its other tags are kept.
        /// Returns the number of tag links checked or changed.
        /// </summary>
        int UpdateTags(long lngPageID, IEnumerable<Guid> enumTags, bool reset);

        /// <summary>
        /// By the rule of UpdateTags, an empty list with reset also leaves the page untagged.
        /// TransferPages here has no flag like movePages in the folder version.
        /// </summary>
        int RemoveTags(long lngPageID);

        /// <summary>
        /// Moves every page of the first tag to the second.
        /// </summary>
        int TransferPages(Guid guidTagFromID, Guid guidTagToID);
    }
}
