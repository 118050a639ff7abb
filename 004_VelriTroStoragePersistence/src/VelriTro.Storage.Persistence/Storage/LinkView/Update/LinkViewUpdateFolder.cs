/*
 * Keeps one folder's page membership in step with link edits. Each public method opens an update
 * scope, then adds or deletes the FolderPage row for the page. It then stamps the folder's
 * DateModified and calls PageStorageOperations.UpdateLinkPageModified for the link. AddItem first
 * makes sure, through the base class, that the site and page rows exist.
 */
using System;
using WelmeLio.Core.Data.Persistance.CRM.Helper;
using WelmeLio.Core.Data.Persistance.CRM.Interface;
using WelmeLio.Core.Data.Persistance.CRM.Macro;
using VelriTro.Storage.Contract.Interface.Common;
using VelriTro.Storage.Contract.Model.Composite;
using VelriTro.Storage.Persistence.Macro;
using VelriTro.Storage.Persistence.Mapper;
using VelriTro.Storage.Persistence.Model.Table;

namespace VelriTro.Storage.Persistence.Storage.LinkView.Update
{
   public class LinkViewUpdateFolder : LinkViewUpdate
   {
      /// <summary>
      /// This is the folder whose membership the instance changes. It is fixed for the updater's
      /// lifetime and used in every query and stamp.
      /// </summary>
      private readonly Guid _guidFolderID;
      private readonly ICRUDOperator<FolderPageEntity> _crudOperator;

      internal LinkViewUpdateFolder(IScopeConnection scopeConnection, Guid guidFolderId)
         : base(scopeConnection)
      {
         // The operator is taken from CRUDOperatorCache once, at construction, and reused by each
         // AddLinkID call.
         _crudOperator = CRUDOperatorCache.Operator<FolderPageEntity>(scopeConnection);
         _guidFolderID = guidFolderId;
      }

      public override void AddLink(ILinkID linkEdit)
      {
         using (IScopeInstance scopeInstance = Connection.EnterUpdate())
         {
            // Unlike AddItem, AddLink creates no site or page rows, so the page referenced by
            // linkEdit.PageID must already be stored.
            AddLinkID(linkEdit.PageID);
            StampScope(scopeInstance);
            PageStorageOperations.UpdateLinkPageModified(scopeInstance, linkEdit);
         }
      }

      public override void DeleteLink(ILinkID linkUrl)
      {
         using (IScopeInstance scopeInstance = Connection.EnterUpdate())
         {
            // Only the pairing of this folder and this page is removed; the page row and its links
            // to other folders stay.
            const string strSql = "DELETE FROM FolderPage WHERE folderID = @folderID AND pageID = @pageID";
            scopeInstance.Execute(strSql, new { folderID = _guidFolderID, PageID = linkUrl.PageID });

            StampScope(scopeInstance);
            PageStorageOperations.UpdateLinkPageModified(scopeInstance, linkUrl);
         }
      }

      public override void AddItem(Contract.Model.Composite.LinkView item)
      {
         using (IScopeInstance scopeInstance = Connection.EnterUpdate())
         {
            // This runs before AddLinkID so the item's site and page rows are in place before the
            // folder is linked to the page.
            EnsureLinkExists(scopeInstance, item);
            AddLinkID(item.PageID);
            StampScope(scopeInstance);
            PageStorageOperations.UpdateLinkPageModified(scopeInstance, item);
         }
      }

      public override void DeleteItem(Contract.Model.Composite.LinkView item)
      {
         using (IScopeInstance scopeInstance = Connection.EnterUpdate())
         {
            const string strSql = "DELETE FROM FolderPage WHERE folderID = @folderID AND pageID = @PageID";
            scopeInstance.Execute(strSql, new {folderID = _guidFolderID, item.PageID});
            StampScope(scopeInstance);
            PageStorageOperations.UpdateLinkPageModified(scopeInstance, item);
         }
      }

      /// <summary>
      /// Takes the local time at the call. The folder's DateModified changes on every add or
      /// delete, even when no FolderPage row was affected.
      /// </summary>
      private void StampScope(IScopeInstance scopeInstance)
      {
         const string strSql = "UPDATE Folder SET DateModified = @dateChange WHERE ID = @folderID";
         scopeInstance.Execute(strSql, new { dateChange = System.DateTime.Now, folderID = _guidFolderID });
      }

      /// <summary>
      /// FetchUpdate gets the folder/page key, a factory that builds a new FolderPageEntity, and an
      /// updater that rewrites a fetched one. Which of the two runs is decided inside FetchUpdate.
      /// </summary>
      private void AddLinkID(long lngID)
      {
         _crudOperator.FetchUpdate(Connection,
                                   new {folderID = _guidFolderID, pageID = lngID},
                                   () => Mapper.FolderMapper.CreateEntity(_guidFolderID, lngID),
                                   dto => Mapper.FolderMapper.UpdateEntity(_guidFolderID, lngID, dto));
      }


   }
}
