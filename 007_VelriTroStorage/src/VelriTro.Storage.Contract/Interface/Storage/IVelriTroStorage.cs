using System;
using System.Collections.Generic;
using WelmeLio.Core.Data.Model.Interfaces.StorageDelta;
using VelriTro.Storage.Contract.Interface.Common;
using VelriTro.Storage.Contract.Interface.Storage.Batch;
using VelriTro.Storage.Contract.Interface.Storage.ListView;
using VelriTro.Storage.Contract.Interface.Storage.Location;
using VelriTro.Storage.Contract.Interface.Storage.Other;
using VelriTro.Storage.Contract.Interface.Storage.Relation;
using VelriTro.Storage.Contract.Model.Composite;
using VelriTro.Storage.Contract.Model.Parameter;
using VelriTro.Storage.Contract.Model.Storage;
using VelriTro.Storage.Contract.Structure;

namespace VelriTro.Storage.Contract.Interface.Storage
{
    /// <summary>
    /// One open document store: its storages, link views, the online-check queue and maintenance.
    /// </summary>
    public interface IVelriTroStorage : IDisposable
    {
        /// <summary>
        /// A second instance on its own connection to the same store.
        /// </summary>
        IVelriTroStorage Clone();

        // Storages
        IFolderStorage FolderStorage { get; }
        ITagStorage TagStorage { get; }
        ISettingStorage SettingsStorage { get; }
        IAutoFilerStorage AutoFilerStorage { get; }
        ILocationActiveStorage LocationActiveStorage { get; }
        ILocationGroupStorage LocationGroupStorage { get; }
        ILocationMetaStorage LocationMetaStorage { get; }
        /// <summary>
        /// Named LinkEditStorage but typed ILinkStorage; the property name is not the interface
        /// name.
        /// </summary>
        ILinkStorage LinkEditStorage { get; }
        ILinkListTagStorage LinkListTagStorage { get; }
        ILinkListNoteStorage LinkListNoteStorage { get; }
        ILinkListContentStorage LinkListContentStorage { get; }
        IPageImageStorage PageImageStorage { get; }
        IOnlineImageStorage OnlineImageStorage { get; }
        IFolderLinkStorage LinkFolderStorage { get; }
        ITagLinkStorage LinkTagStorage { get; }

        // Delta reads of the tag list and folder tree
        IListDeltaStorage<Guid, TagView> TagFetch { get; }
        /// <summary>
        /// Both delta lists are keyed by Guid, so an item is matched across refreshes by its ID.
        /// </summary>
        IListDeltaStorage<Guid, FolderView> FolderFetch { get; }

        /// <summary>
        /// Records that the link was opened (in browserID) and logs it.
        /// </summary>
        void LinkClicked(ILinkIDEquate linkID, string browserID);

        // Online-check queue
        IEnumerable<LinkURL> GetUncheckedLinks();
        IEnumerable<LinkURL> GetUncheckedFolderLinks(Guid guidFolderID, bool bInvalid);
        IEnumerable<LinkURL> GetLinksToCheck(TimeSpan spanWindow);
        /// <summary>
        /// Nullable: callers must handle a null result.
        /// </summary>
        DateTime? GetOldestCheck();
        /// <summary>
        /// SetLoadingStatus has single and batch overloads. ResetLoadingStatus has only the single
        /// form and takes ILinkIDEquate, so clearing many links needs one call per link.
        /// </summary>
        void SetLoadingStatus(ILinkID linkID);
        void SetLoadingStatus(IEnumerable<ILinkID> enumLinkIDs);
        void ResetLoadingStatus(ILinkIDEquate linkID);

        // Link views: read
        ILinkViewFetch CreateLinkViewFetchFolder(Folder folderOpen, ListFilterQP listFilter);
        ILinkViewFetch CreateLinkViewFetchTags(IEnumerable<Tag> tagsOpen, ListFilterQP listFilter);
        /// <summary>
        /// Only the group view lets listFilter be omitted. It then arrives as null, so
        /// implementations must accept a null filter here.
        /// </summary>
        ILinkViewFetch CreateLinkViewFetchGroup(LocationGroupCompiled locationGroup, ListFilterQP listFilter = null);
        ILinkViewFetch CreateLinkViewFetchOpen(OpenType viewType, ListFilterQP listFilter);
        ILinkViewFetch CreateLinkViewFetchConstruct(ListFilterQP listFilter);

        // Link views: update
        ILinkViewUpdate CreateLinkViewUpdateOpen(OpenType viewType);
        ILinkViewUpdate CreateLinkViewUpdateFolder(Guid folderID);
        ILinkViewUpdate CreateLinkViewUpdateFolder(Folder folderOpen);
        ILinkViewUpdate CreateLinkViewUpdateTags(IEnumerable<Tag> enumTags);
        ILinkViewUpdate CreateLinkViewUpdateConstruct();

        /// <summary>
        /// Holds the store's lock until disposed, so that many calls do not each lock and unlock.
        /// </summary>
        IDisposable EnterLargeLinkUpdate();

        // Data sizes (bytes)
        long GetTableDataSize<TTable>();
        long GetIconsDataSize();
        long GetImagesDataSize();

        // Maintenance
        int RemoveEmptyFolders();
        int RemoveEmptyTags();
        void CleanOrphanedFolders();
        void CleanOrphanedTags();
    }
}
