using System;
using System.Collections.Generic;
using VelriTro.Storage.Contract.Model.Storage;

namespace VelriTro.Storage.Contract.Interface.Storage.Location
{
    /// <summary>
    /// The folders a page (link) is filed in.
    /// </summary>
    public interface IFolderLinkStorage
    {
        /// <summary>
        /// IDs only; FetchFolders returns the full Folder rows for the same page.
        /// </summary>
        IEnumerable<Guid> FetchFolderIDs(long lngPageID);
        IEnumerable<Folder> FetchFolders(long lngPageID);

        /// <summary>
        /// Files the page in each folder of enumFolders. With reset, the page is also taken out of
        /// every folder not in enumFolders (the list becomes the page's folders); without, its other
        /// folders are kept. Returns the number of folder links checked or changed.
        /// </summary>
        int UpdateFolders(long lngPageID, IEnumerable<Guid> enumFolders, bool reset);

        /// <summary>
        /// By the rule of UpdateFolders, passing an empty list with reset also leaves the page in
        /// no folder.
        /// </summary>
        int RemoveFolders(long lngPageID);

        /// <summary>
        /// Files every page of the first folder in the second; with movePages, also takes them out of the first.
        /// </summary>
        int TransferPages(Guid guidFolderFromID, Guid guidFolderToID, bool movePages);
    }
}
