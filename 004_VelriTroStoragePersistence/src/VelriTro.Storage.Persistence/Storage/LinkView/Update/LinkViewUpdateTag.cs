/*
 * Keeps a set of tags' page membership in step with link edits. Each public method opens an update
 * scope and adds or deletes TagPage rows for the page across every tag in the set. It then stamps
 * each tag's DateModified and calls PageStorageOperations.UpdateLinkPageModified. AddItem first
 * makes sure, through the base class, that the site and page rows exist. Deletes and stamps send
 * the tag IDs in groups from Partition(950) instead of as one IN list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WelmeLio.Core.Data.Persistance.CRM.Helper;
using WelmeLio.Core.Data.Persistance.CRM.Interface;
using WelmeLio.Core.Data.Persistance.CRM.Macro;
using VelriTro.Storage.Contract.Interface.Common;
using VelriTro.Storage.Contract.Model.Composite;
using VelriTro.Storage.Persistence.Helper;
using VelriTro.Storage.Persistence.Macro;
using VelriTro.Storage.Persistence.Mapper;
using VelriTro.Storage.Persistence.Model.Table;

namespace VelriTro.Storage.Persistence.Storage.LinkView.Update
{
   public class LinkViewUpdateTag : LinkViewUpdate
   {
      /// <summary>
      /// ToArray reads the supplied enumerable once, at construction, so later changes to it have
      /// no effect on this updater.
      /// </summary>
      private readonly Guid[] _aguidTagID;
      private readonly ICRUDOperator<TagPageEntity> _crudOperator;

      internal LinkViewUpdateTag(IScopeConnection scopeConnection, IEnumerable<Guid> enumTagIds )
         :base(scopeConnection)
      {
         _crudOperator = CRUDOperatorCache.Operator<TagPageEntity>(scopeConnection);
         _aguidTagID = enumTagIds.ToArray();
      }

      public override void AddLink(ILinkID linkEdit)
      {
         using (IScopeInstance scopeInstance = Connection.EnterUpdate())
         {
            // The TagPage rows are written before the tags are stamped; an empty tag array adds no
            // rows.
            AddLinkID(linkEdit.PageID);
            StampScope(scopeInstance);
            PageStorageOperations.UpdateLinkPageModified(scopeInstance, linkEdit);
         }
      }

      public override void DeleteLink(ILinkID linkUrl)
      {
         using (IScopeInstance scopeInstance = Connection.EnterUpdate())
         {
            const string strSql = "DELETE FROM TagPage WHERE TagID IN @tagIDList AND PageID = @pageID";
            // The DELETE runs once per group produced by Partition(950), and each group is bound
            // as the IN list. Only rows for this page within these tags are removed; other tags'
            // links stay.
            foreach( var guidList in _aguidTagID.Partition( 950))
               scopeInstance.Execute(strSql, new { tagIDList = guidList, pageID = linkUrl.PageID });

            StampScope(scopeInstance);
            PageStorageOperations.UpdateLinkPageModified(scopeInstance, linkUrl);
         }
      }

      public override void AddItem(Contract.Model.Composite.LinkView item)
      {
         using (IScopeInstance scopeInstance = Connection.EnterUpdate())
         {
            // This runs before AddLinkID so the item's site and page rows exist before any tag is
            // linked to the page.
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
            const string strSql = "DELETE FROM TagPage WHERE TagID IN @tagIDList AND PageID = @pageID";

            foreach (var guidList in _aguidTagID.Partition(950))
               scopeInstance.Execute(strSql, new { tagIDList = guidList, pageID = item.PageID });

            StampScope(scopeInstance);
            PageStorageOperations.UpdateLinkPageModified(scopeInstance, item);   
         }  
      }

      private void StampScope(IScopeInstance scopeInstance)
      {
         const string strSql = "UPDATE Tag SET DateModified = @dateChange WHERE ID IN @tagIDList";
         // DateTime.Now is read on each loop pass, so tags in different groups can get slightly
         // different DateModified values.
         foreach (var guidList in _aguidTagID.Partition(950))
            scopeInstance.Execute(strSql, new { dateChange = System.DateTime.Now, tagIDList = guidList });
      }

      private void AddLinkID(long lngID)
      {
         // Makes one FetchUpdate per tag, keyed by tag and page. For example, three tags on page
         // 42 give three calls, one for each tag with page 42.
         foreach (var guidTag in _aguidTagID)
         {
            _crudOperator.FetchUpdate(Connection,
                                      new { tagID = guidTag, pageID = lngID },
                                      () => TagMapper.CreateEntity(guidTag, lngID),
                                      dto => TagMapper.UpdateEntity(guidTag, lngID, dto));
         }
      }

   }
}
