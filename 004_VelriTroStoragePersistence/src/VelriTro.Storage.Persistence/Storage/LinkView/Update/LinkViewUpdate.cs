/*
 * Base for link-view updaters: it holds the shared scope connection, writes a page's rating and
 * modified time, and can insert missing site and page rows for a link. Subclasses supply AddLink,
 * DeleteLink, AddItem and DeleteItem, and open their own update scopes through Connection.
 */
using WelmeLio.Core.Data.Persistance.CRM.Helper;
using WelmeLio.Core.Data.Persistance.CRM.Interface;
using WelmeLio.Core.Data.Persistance.CRM.Macro;
using VelriTro.Storage.Contract.Interface.Common;
using VelriTro.Storage.Contract.Interface.Storage.ListView;
using VelriTro.Storage.Contract.Model.Composite;
using VelriTro.Storage.Persistence.Model.Table;

namespace VelriTro.Storage.Persistence.Storage.LinkView.Update
{
   public abstract class LinkViewUpdate : ILinkViewUpdate
   {
      private readonly IScopeConnection _scopeConnection;

      /// <summary>
      /// The constructor is internal, so only this assembly creates updaters; the connection is
      /// kept for every later call.
      /// </summary>
      internal LinkViewUpdate(IScopeConnection scopeConnection)
      {
         _scopeConnection = scopeConnection;
      }

      protected IScopeConnection Connection
      {
         get { return _scopeConnection; }
      }

      public void UpdateItem(Contract.Model.Composite.LinkView item)
      {
         // The SQL parameters, including @Rateing, are bound by the anonymous object's property
         // names, so both sides must change together. The row must match both the page ID and the
         // site ID.
         const string strSql =
            @"UPDATE Page SET
                                Rating          = @Rateing,
                                DateModified    = @LastModified
                            WHERE
                                ID = @PageID AND SiteID = @SiteID";

         using (IScopeInstance scopeInstance = _scopeConnection.EnterUpdate())
            scopeInstance.Execute(strSql, new { Rateing = item.Rating, LastModified = System.DateTime.Now, item.PageID, item.SiteID });
      }

      /// <summary>
      /// Ensure that the link exists in the page table, and if not bring it into the tables.
      /// </summary>
      internal void EnsureLinkExists(IScopeInstance scopeInstance, Contract.Model.Composite.LinkView item)
      {
         // The site is handled first because CreatePage needs the site entity, whether it was
         // fetched or newly inserted.
         var crudOperatorPage = CRUDOperatorCache.Operator<PageEntity>(_scopeConnection);

         var crudOperatorSite = CRUDOperatorCache.Operator<SiteEntity>(_scopeConnection);

         var site = crudOperatorSite.FetchSingle(_scopeConnection, new { ID = item.SiteID });

         if (site == null)
         {
            site = Mapper.LinkMapper.CreateSite(item.SiteID, item.SitePath);
            crudOperatorSite.Insert(_scopeConnection, site);
         }

         // The page is looked up by its ID within the site. Only a newly created page gets the
         // item's name; an existing page is left unchanged.
         var page = crudOperatorPage.FetchSingle(_scopeConnection, new {ID = item.PageID, SiteID = item.SiteID});
         if (page == null)
         {
            page = Mapper.LinkMapper.CreatePage(site, item.PageID, item.PagePath);
            page.Name = item.Name;
            crudOperatorPage.Insert(_scopeConnection, page);
         }
      }

      public abstract void AddLink(ILinkID linkEdit);
      public abstract void DeleteLink(ILinkID linkUrl);
      public abstract void AddItem(Contract.Model.Composite.LinkView item);
      public abstract void DeleteItem(Contract.Model.Composite.LinkView item);
   }
}
