/*
 * Holds the inputs of an automated link update (the update exchange, a PageInfo and an overwrite
 * flag) and its result, which carries the updated links and always asks for the link list, link
 * view and link content to be refreshed.
 */
using VelriTro.Engine.AsyncOperation.GUIOperation;
using VelriTro.Engine.AsyncOperation.OnlineCheck.Extras;
using VelriTro.Engine.Interfaces;
using VelriTro.Storage.Contract.Interface.Common;

namespace VelriTro.Engine.Actions.Update.Automated
{
    internal class UpdateLinkParams
    {
        public AsyncExchangeUpdate Exchange { get; set; }
        public PageInfo PageInfo { get; set; }
        public bool Overwrite { get; set; }
    }

    public class UpdateLinkResult : IRefreshResultLink
    {
        public Constant.DisplayElements Elements
        {
            get
            {
                return Constant.DisplayElements.LinkList | Constant.DisplayElements.LinkView | Constant.DisplayElements.LinkContent;
            }
        }

        public ILinkID[] LinkUrls { get; set; }
    }
}
