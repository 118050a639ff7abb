/*
 * Handles updates for a view whose delete behaviour depends on the OpenType given at construction.
 * With OpenType.All, deleting a link removes the Page row itself. With any other type, it removes
 * the page from every folder and every tag but keeps the page. Adding only makes sure the site and
 * page rows exist, and AddLink does nothing.
 */
using WelmeLio.Core.Data.Persistance.CRM.Helper;
using WelmeLio.Core.Data.Persistance.CRM.Interface;
using WelmeLio.Core.Data.Persistance.CRM.Macro;
using VelriTro.Storage.Contract.Interface.Common;
using VelriTro.Storage.Contract.Interface.Storage;
using VelriTro.Storage.Contract.Model.Composite;
using VelriTro.Storage.Persistence.Mapper;
using VelriTro.Storage.Persistence.Model.Table;

namespace VelriTro.Storage.Persistence.Storage.LinkView.Update
{
   public class LinkViewUpdateOpen : LinkViewUpdate
   {
      private readonly OpenType _viewType;

      private readonly ICRUDOperator<PageEntity> _crudOperatorPage;


      internal LinkViewUpdateOpen(IScopeConnection scopeConnection, OpenType viewType)
         : base(scopeConnection)
      {
         _crudOperatorPage = CRUDOperatorCache.Operator<PageEntity>(Connection);
         _viewType = viewType;
      }

      public OpenType ViewType
      {
         get { return _viewType; }
      }

      /// <summary>
      /// Does nothing: this view keeps no membership row for a link.
      /// </summary>
      public override void AddLink(ILinkID linkEdit)
      {
      }

      public override void DeleteLink(ILinkID linkUrl)
      {
         // For OpenType.All, the page is deleted by ID and SiteID through the CRUD operator, with
         // no update scope opened here.
         if (_viewType == OpenType.All)
         {
            _crudOperatorPage.DeleteWhere(Connection, new {ID = linkUrl.PageID, linkUrl.SiteID});
         }
         else
         {
            // Any interface other than show all, should both remove all the links from the
            // folder pages and tag pages

            using (IScopeInstance scopeInstance = Connection.EnterUpdate())
            {
               // Rows are removed by page ID alone, across all folders and tags, inside one update
               // scope. No folder or tag DateModified is stamped.
               string strSql = "DELETE FROM FolderPage WHERE PageID = @pageID";
               scopeInstance.Execute(strSql, new { pageID = linkUrl.PageID });

               strSql = "DELETE FROM TagPage WHERE PageID = @pageID";
               scopeInstance.Execute(strSql, new {pageID = linkUrl.PageID});
            }
         }
      }

      public override void AddItem(Contract.Model.Composite.LinkView item)
      {
         // No folder or tag link is written, so an added item shows up here only as a stored page.
         using (IScopeInstance scopeInstance = Connection.EnterUpdate())
            EnsureLinkExists(scopeInstance, item);
      }

      public override void DeleteItem(Contract.Model.Composite.LinkView item)
      {
         // Shares the DeleteLink path, so the item is handled only by its page and site IDs.
         DeleteLink(item);
      }
   }
}
