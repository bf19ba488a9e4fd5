/*
 * Lists the user's watchlist, held in MainController.Instance.SelfStock.CurrentSecuities. When the
 * sort field is QuoteFields.zero the list is paged locally. For any other field the whole list is
 * sent to DataCenter and sorted there.
 */
using Privotec.Core;
using Privotec.Core.Protocols;
using DrabeTia.Page.Controller;
using DrabeTia.Page.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace DrabeTia.Page.BlocksFetchSecurityList
{
    public class FetchFavouriteSecurityList : IFetchSecurityList
    {
        public async Task<SortedCollectionReplyData> FetchSecurityList(FetchSecurityListBySecurityOrBlock args)
        {
            // A null or empty watchlist logs an error and returns null rather than an empty reply.
            if (MainController.Instance.SelfStock.CurrentSecuities == null || !MainController.Instance.SelfStock.CurrentSecuities.Any())
            {
                Logger.Error("自选股数据为空", true);
                return null;
            }
            SortArgs sortArgs = args.SortArgs;
            var total = MainController.Instance.SelfStock.CurrentSecuities.Count;
            List<Security> securities;
            if (sortArgs.sort_by.FieldID == QuoteFields.zero.FieldID)
            {
                // A begin and count of both 0 mean the whole list. Otherwise the range is cut at
                // the end: 25 items with begin 20 and count 10 take Math.Min(10, 5) = 5 items.
                if (sortArgs.begin == 0 && sortArgs.count == 0)
                    securities = MainController.Instance.SelfStock.CurrentSecuities;
                else
                    securities = MainController.Instance.SelfStock.CurrentSecuities.GetRange(Math.Min(sortArgs.begin, MainController.Instance.SelfStock.CurrentSecuities.Count), Math.Max(0, Math.Min(sortArgs.count, MainController.Instance.SelfStock.CurrentSecuities.Count - sortArgs.begin)));
            }
            else
            {
                // On this path the reply is built from the responses and sortArgs alone. A null
                // response, or a first response marked bad, logs an error and gives null.
                var response = await DataCenter.Current.RequestSortedSecuritiesV2(MainController.Instance.SelfStock.CurrentSecuities, sortArgs,"",null);
                if (response == null || !response.Any() || response.First().IsBad)
                {
                    Logger.Error("板块成分股排名请求空包", true);
                    return null;
                }
                var rsp= new SortedCollectionReplyData(response, sortArgs);
                return rsp;
            }
            return new SortedCollectionReplyData(securities, total);
        }
    }
}
