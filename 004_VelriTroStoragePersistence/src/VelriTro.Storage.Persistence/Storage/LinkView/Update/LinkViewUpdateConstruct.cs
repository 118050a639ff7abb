/*
 * Applies link-view changes straight to page rows: adding an item runs EnsureLinkExists inside an
 * update scope, and deleting a link or an item removes the page row whose id and siteID both
 * match. One page CRUD operator, taken from the shared cache for the inherited connection, serves
 * both deletes.
 */
using VelriTro.Storage.Contract.Interface.Common;
using VelriTro.Storage.Contract.Interface.Storage.ListView;
using VelriTro.Storage.Contract.Model.Composite;
using VelriTro.Storage.Persistence.Model.Table;
using VelriTro.Storage.Persistence.Mapper;
using VelriTro.Storage.Persistence.Macro;
using WelmeLio.Core.Data.Persistance.CRM.Helper;
using WelmeLio.Core.Data.Persistance.CRM.Interface;
using WelmeLio.Core.Data.Persistance.CRM.Macro;

namespace VelriTro.Storage.Persistence.Storage.LinkView.Update
{
    public class LinkViewUpdateConstruct : LinkViewUpdate
    {
        private readonly ICRUDOperator<PageEntity> _crudOperatorPage;

        internal LinkViewUpdateConstruct(IScopeConnection scopeConnection) : base(scopeConnection)
        {
            // Connection is already set by the base constructor at this point, so the operator is
            // bound to the scope connection passed in.
            _crudOperatorPage = CRUDOperatorCache.Operator<PageEntity>(Connection);
        }

        //--------------------------------------------------
        public override void AddLink(ILinkID linkEdit)
        {
        }
        public override void DeleteLink(ILinkID linkUrl)
        {
            // Matching on both keys leaves a page with the same ID under another site untouched.
            _crudOperatorPage.DeleteWhere(Connection, new { id = linkUrl.PageID, siteID = linkUrl.SiteID });
        }
        //--------------------------------------------------
        public override void AddItem(Contract.Model.Composite.LinkView item)
        {
            using (var scopeInstance = Connection.EnterUpdate())
            {
                EnsureLinkExists(scopeInstance, item);
            }
        }
        public override void DeleteItem(Contract.Model.Composite.LinkView item)
        {
            _crudOperatorPage.DeleteWhere(Connection, new { id = item.PageID, siteID = item.SiteID });
        }
    }
}
