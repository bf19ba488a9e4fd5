/*
 * Lists one of the user's custom blocks by matching args.Block.id against
 * MainController.Instance.SelfBlocks. It then pages the block locally or asks DataCenter to sort
 * it, by the same rule as the watchlist fetch. An id with no matching block returns null.
 */
using Privotec.Core;
using Privotec.Core.Protocols;
using DrabeTia.Glue;
using DrabeTia.Page.Controller;
using DrabeTia.Page.Interfaces;
using System.Linq;
using System.Threading.Tasks;

namespace DrabeTia.Page.BlocksFetchSecurityList
{
    public class FetchSelfBlockSecurityList : IFetchSecurityList
    {
        public async Task<SortedCollectionReplyData> FetchSecurityList(FetchSecurityListBySecurityOrBlock args)
        {
            BlockStockItem self = MainController.Instance.SelfBlocks.FirstOrDefault(t => t.Block.id == args.Block.id);
            if (self != null)
            {
                var total = self.Securities.Count;
                SortArgs sortArgs = args.SortArgs;
                if (sortArgs.sort_by.FieldID == QuoteFields.zero.FieldID)
                {
                    // A begin and count of 0 and 0 return the block's own list. Otherwise up to
                    // count items are taken from begin and cut at total: a total of 8 with begin 6
                    // and count 5 gives 2 items.
                    var securities = sortArgs.begin == 0 && sortArgs.count == 0 ? self.Securities : self.Securities.GetRange(System.Math.Min(sortArgs.begin, total), System.Math.Max(0, System.Math.Min(sortArgs.count, total - sortArgs.begin)));
                    return new SortedCollectionReplyData(securities, total);
                }
                else
                {
                    var tempResponse = await DataCenter.Current.RequestSortedSecuritiesV2(self.Securities, sortArgs, "",null);
                    // A null response, or a first response marked bad, logs an error and returns
                    // null.
                    if (tempResponse == null || !tempResponse.Any() || tempResponse.First().IsBad)
                    {
                        Logger.Error("板块成分股排名请求空包", true);
                        return null;
                    }
                    var rsp= new SortedCollectionReplyData(tempResponse, sortArgs);
                    return rsp;
                }
            }
            return null;
        }
    }
}
