/*
 * Declares writes to the link view list, either as whole LinkView rows or through an ILinkID
 * alone.
 */
using VelriTro.Storage.Contract.Interface.Common;
using VelriTro.Storage.Contract.Model.Composite;

namespace VelriTro.Storage.Contract.Interface.Storage.ListView
{
    public interface ILinkViewUpdate
    {
        void AddItem(LinkView item);
        void UpdateItem(LinkView item);
        void DeleteItem(LinkView item);
        void AddLink(ILinkID linkEdit);
        void DeleteLink(ILinkID linkUrl);
    }
}
