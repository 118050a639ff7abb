/*
 * Wraps the AsyncExchangeUpdate that a feed check hands its results to; only code in this assembly
 * can create one.
 */
using VelriTro.Engine.AsyncOperation.GUIOperation;

namespace VelriTro.Engine.AsyncOperation.OnlineCheck.Extras
{
    public class FeedInfoParams
    {
        private readonly AsyncExchangeUpdate _exchangeUpdate;

        internal FeedInfoParams(AsyncExchangeUpdate exchangeUpdate)
        {
            _exchangeUpdate = exchangeUpdate;
        }

        public AsyncExchangeUpdate ExchangeUpdate => _exchangeUpdate;
    }
}
