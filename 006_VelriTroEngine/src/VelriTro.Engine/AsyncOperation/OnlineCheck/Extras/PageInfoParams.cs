/*
 * Options for a page check, which only this assembly can create: whether to extract the page's
 * HTML content, the Overwrite flag passed along with the result, and the AsyncExchangeUpdate that
 * receives the finished PageInfo.
 */
using VelriTro.Engine.AsyncOperation.GUIOperation;

namespace VelriTro.Engine.AsyncOperation.OnlineCheck.Extras
{
    public class PageInfoParams
    {
        private readonly bool _bIncludeContent = true;
        private readonly bool _bOverwrite;
        private readonly AsyncExchangeUpdate _exchangeUpdate;

        internal PageInfoParams(bool bIncludeContent, bool bOverwrite, AsyncExchangeUpdate exchangeUpdate)
        {
            _bIncludeContent = bIncludeContent;
            _bOverwrite = bOverwrite;
            _exchangeUpdate = exchangeUpdate;
        }

        public bool IncludeContent => _bIncludeContent;

        public bool Overwrite => _bOverwrite;

        public AsyncExchangeUpdate ExchangeUpdate => _exchangeUpdate;
    }
}
