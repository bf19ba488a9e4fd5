/*
 * Hands a market's new trading day (DataCenter.MarketInitial) on to the views: the day's time
 * info of that market is forgotten, so the next chart fetches the new sessions, and MarketChanged
 * is raised with the market's id.
 */
using Privotec.Core;

namespace Privotec.Sdk
{
    public class MarketInitialService
    {
        public static MarketInitialService Instance { get; } = new MarketInitialService();

        public event Action<string> MarketChanged;

        public void MarketInitialHandler(Market market)
        {
            TimeZoneMarketInfoService.Instance.ClearMarket(market);
            MarketChanged?.Invoke(market.ToString());
        }
    }
}
