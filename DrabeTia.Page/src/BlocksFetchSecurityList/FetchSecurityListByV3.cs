/*
 * Builds the limit-up and broken-limit boards. For the market-view blocks MarketView_ZTGG and
 * MarketView_ZBGG it asks DataCenter.RequestStatSelectRealtimeV3 for the matching securities
 * across three fixed market ids, each board with its own selection id. It then sorts the board
 * through FetchSecurityListHelper or the server sort. Any other block yields an empty reply with
 * total 0.
 */
using Privotec.Core;
using Privotec.Core.Protocols;
using DrabeTia.Page.Interfaces;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace DrabeTia.Page.BlocksFetchSecurityList
{
    /// <summary>
    /// V3
    /// </summary>
    public class FetchSecurityListByV3 : IFetchSecurityList
    {
        public async Task<SortedCollectionReplyData> FetchSecurityList(FetchSecurityListBySecurityOrBlock args)
        {
            Block block = args.Block;
            List<string> reMarkets = new List<string>() { "33()", "17()", "22()" };
            List<Security> allSecurities;
            if (block== Blocks.MarketView_ZTGG)
            {
                var limmitUpperResponse = await DataCenter.Current.RequestStatSelectRealtimeV3(reMarkets, "1073876040", "",null);
                var result = new RealtimeReplyDataV3(limmitUpperResponse).data;
                // Only the keys of the realtime reply, the securities, are kept as the board.
                allSecurities = result.Keys.ToList();
            }
            else if (block== Blocks.MarketView_ZBGG)
            {
                var friedBoradResponse = await DataCenter.Current.RequestStatSelectRealtimeV3(reMarkets, "1073876042", "",null);
                var result = new RealtimeReplyDataV3(friedBoradResponse).data;
                allSecurities = result.Keys.ToList();
            }
            else
            {
                allSecurities = new List<Security>();
            }
            // An empty board returns an empty reply with total 0, while a failed sort below
            // returns null.
            if (allSecurities.Count ==0)
            {
                return new SortedCollectionReplyData(allSecurities, 0);
            }
            SortArgs sortArgs = args.SortArgs;
            if (sortArgs.sort_by.Equals(QuoteFields.RiseLimitState) || sortArgs.sort_by.Equals(QuoteFields.RiseLimitType))
            {
                // Rise-limit sort fields are ordered by FetchSecurityListHelper. The total is set
                // to the board size, so a board of 40 securities reports 40 whatever page comes
                // back.
                var resSecurities =await FetchSecurityListHelper.FetchRiseLimitSecurityListAsync(allSecurities, sortArgs);
                return new SortedCollectionReplyData(resSecurities, allSecurities.Count);
            }
            else
            {
                var response = await DataCenter.Current.RequestSortedSecuritiesV2(allSecurities, sortArgs,"",null);
                if (response == null || !response.Any() || response.First().IsBad)
                {
                    Logger.Error("板块成分股排名请求空包", true);
                    return null;
                }
                var rsp= new SortedCollectionReplyData(response, sortArgs);
                // The total is overwritten with the board size so that paging on the page uses the
                // full count rather than the length of the sorted reply.
                rsp.total = allSecurities.Count;
                return rsp;
            }
        }
    }
}
