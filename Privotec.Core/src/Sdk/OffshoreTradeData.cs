/*
 * The trade codes of offshore (Hong Kong, US) securities: asked of the quote servers' search once
 * per security, within the security's market, and kept. A security the search does not know gives
 * null and is asked again next time.
 */
using System.Collections.Concurrent;
using Privotec.Core;

namespace Privotec.Sdk
{
    public class OffshoreTradeItem
    {
        public string StockCode { get; init; }
    }

    public class OffshoreTradeData
    {
        public static OffshoreTradeData instance { get; } = new OffshoreTradeData();

        private readonly ConcurrentDictionary<Security, OffshoreTradeItem> items = new();

        public async Task<OffshoreTradeItem> GetDataAsync(Security security)
        {
            if (Security.IsNullOrBad(security))
                return null;
            if (items.TryGetValue(security, out var item))
                return item;
            var reply = new CodeListReplyData(await DataCenter.Current.RequestQuerySecuritiesWithMarketV2(security.Code.ToString(), security.Market.ToString()));
            var found = reply.data.FirstOrDefault(i => i.security.Equals(security));
            return found is null ? null : items[security] = new OffshoreTradeItem { StockCode = found.code_display };
        }
    }
}
