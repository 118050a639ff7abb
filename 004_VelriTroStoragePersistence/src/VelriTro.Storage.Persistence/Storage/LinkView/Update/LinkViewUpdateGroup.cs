/*
 * Keeps a page's folder and tag memberships in step with one compiled location group: adding
 * attaches the page to each folder and tag the group lists, and deleting detaches it from just
 * those. Each public change holds one update scope and ends with
 * PageStorageOperations.UpdateLinkPageModified for the same link. Memberships are added by per-row
 * upserts through cached CRUD operators and removed by DELETE statements whose IN lists come from
 * the group. Null or empty folder and tag lists are skipped on both paths.
 */
using System;
using WelmeLio.Core.Data.Persistance.CRM.Interface;
using WelmeLio.Core.Data.Persistance.CRM.Helper;
using WelmeLio.Core.Data.Persistance.CRM.Macro;
using VelriTro.Storage.Persistence.Macro;
using VelriTro.Storage.Persistence.Mapper;
using VelriTro.Storage.Persistence.Model.Table;
using VelriTro.Storage.Contract.Interface.Common;
using VelriTro.Storage.Contract.Interface.Storage.ListView;
using VelriTro.Storage.Contract.Model.Composite;
using VelriTro.Storage.Contract.Model.Parameter;

namespace VelriTro.Storage.Persistence.Storage.LinkView.Update
{
    public class LinkViewUpdateGroup : LinkViewUpdate
    {
        /// <summary>
        /// Set once at construction; its Folders and Tags lists decide which memberships every add
        /// and remove touches.
        /// </summary>
        private readonly LocationGroupCompiled _locationGroup;

        private readonly ICRUDOperator<FolderPageEntity> _crudOperatorFolderPage;
        private readonly ICRUDOperator<TagPageEntity> _crudOperatorTagPage;

        internal LinkViewUpdateGroup(IScopeConnection scopeConnection, LocationGroupCompiled locationGroup) : base(scopeConnection)
        {
            _crudOperatorFolderPage = CRUDOperatorCache.Operator<FolderPageEntity>(Connection);
            _crudOperatorTagPage = CRUDOperatorCache.Operator<TagPageEntity>(Connection);

            _locationGroup = locationGroup;
        }
        public LocationGroupCompiled LocationGroup
        {
            get
            {
                return _locationGroup;
            }
        }
        //--------------------------------------------------
        public override void AddLink(ILinkID linkEdit)
        {
            using (var scopeInstance = Connection.EnterUpdate())
            {
                AddLinkIDFolder(linkEdit.PageID);
                AddLinkIDTag(linkEdit.PageID);
                // Runs last, after the folder and tag rows are written, using the same scope
                // instance.
                PageStorageOperations.UpdateLinkPageModified(scopeInstance, linkEdit);
            }
        }
        public override void DeleteLink(ILinkID linkUrl)
        {
            using (var scopeInstance = Connection.EnterUpdate())
            {
                // Only memberships named by this group are removed; the page keeps folders and
                // tags outside it.
                RemoveLinkID(scopeInstance, linkUrl.PageID);
                PageStorageOperations.UpdateLinkPageModified(scopeInstance, linkUrl);
            }
        }
        //--------------------------------------------------
        public override void AddItem(Contract.Model.Composite.LinkView item)
        {
            using (var scopeInstance = Connection.EnterUpdate())
            {
                // The link is ensured before any folder or tag row is attached for its PageID.
                EnsureLinkExists(scopeInstance, item);

                AddLinkIDFolder(item.PageID);
                AddLinkIDTag(item.PageID);

                PageStorageOperations.UpdateLinkPageModified(scopeInstance, item);
            }
        }
        public override void DeleteItem(Contract.Model.Composite.LinkView item)
        {
            using (var scopeInstance = Connection.EnterUpdate())
            {
                RemoveLinkID(scopeInstance, item.PageID);
                PageStorageOperations.UpdateLinkPageModified(scopeInstance, item);
            }
        }
        /// <summary>
        /// Upserts one FolderPage row per group folder for the page: FetchUpdate looks up the row
        /// keyed by folderID and pageID and is given FolderMapper callbacks to create it or update
        /// the one found. Example: folders f1 and f2 with page 7 give two calls, keyed (f1, 7) and
        /// (f2, 7).
        /// </summary>
        private void AddLinkIDFolder(long lngID)
        {
            if (_locationGroup.Folders == null || _locationGroup.Folders.Count == 0)
            {
                return;
            }
            foreach (Guid folderID in _locationGroup.Folders)
            {
                _crudOperatorFolderPage.FetchUpdate(Connection, new { folderID, pageID = lngID },
                    () => FolderMapper.CreateEntity(folderID, lngID),
                    dto => FolderMapper.UpdateEntity(folderID, lngID, dto), true
                );
            }
        }
        /// <summary>
        /// Same per-entry upsert as AddLinkIDFolder, over the group's tags and TagPage rows with
        /// TagMapper callbacks.
        /// </summary>
        private void AddLinkIDTag(long lngID)
        {
            if (_locationGroup.Tags == null || _locationGroup.Tags.Count == 0)
            {
                return;
            }
            foreach (Guid tagID in _locationGroup.Tags)
            {
                _crudOperatorTagPage.FetchUpdate(Connection, new { tagID, pageID = lngID },
                    () => TagMapper.CreateEntity(tagID, lngID),
                    dto => TagMapper.UpdateEntity(tagID, lngID, dto), true
                );
            }
        }

        //--------------------------------------------------
        public void RemoveLinkID(IScopeInstance scopeInstance, long pageID)
        {
            const string c_strDeleteLinkFolder = "DELETE FROM FolderPage WHERE PageID = @pageID AND FolderID IN @foldersGrp";
            const string c_strDeleteLinkTag = "DELETE FROM TagPage WHERE PageID = @pageID AND TagID IN @tagsGrp";
            // Each statement is issued only when its list has entries, so a group with no folders
            // or no tags sends no DELETE for that table.
            if (_locationGroup.Folders != null && _locationGroup.Folders.Count > 0)
            {
                scopeInstance.Execute(c_strDeleteLinkFolder, new { pageID, foldersGrp = _locationGroup.Folders });
            }
            if (_locationGroup.Tags != null && _locationGroup.Tags.Count > 0)
            {
                scopeInstance.Execute(c_strDeleteLinkTag, new { pageID, tagsGrp = _locationGroup.Tags });
            }
        }
    }
}
