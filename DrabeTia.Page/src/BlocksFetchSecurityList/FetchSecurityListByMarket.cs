/*
 * Lists a whole market. FuturesHelps.GetBlockMarket fills in the Market for args.Block through its
 * ref parameter, and DataCenter returns that market's securities sorted and paged by
 * args.SortArgs.
 */
using Privotec.Core;
using Privotec.Core.Protocols;
using DrabeTia.Page.Controller;
using DrabeTia.Page.Interfaces;
using System;
using System.Threading.Tasks;

namespace DrabeTia.Page.BlocksFetchSecurityList
{
    public class FetchSecurityListByMarket : IFetchSecurityList
    {
        public async Task<SortedCollectionReplyData> FetchSecurityList(FetchSecurityListBySecurityOrBlock args)
        {
            Market market = null;
            FuturesHelps.GetBlockMarket(args.Block, ref market);
            DataResponseV2 dataResponse = await DataCenter.Current.RequestMarketSecurityListV2(market, args.SortArgs.begin, args.SortArgs.count, args.SortArgs.sort_by, args.SortArgs.order,"",null);
            var marketListReplyData = new MarketListReplyData(dataResponse);
            // The reply carries the server's total_count rather than the number of securities
            // returned, so the page can page through the whole market.
            var rsp= new SortedCollectionReplyData(marketListReplyData.securities, marketListReplyData.total_count);
            return rsp;
        }
    }
}
