/*
 * Lists securities related to args.LinkCode. Sort fields the server can apply directly are
 * requested already paged, in one call. For an IwencaiField sort, industry or either rise-limit
 * field, it first fetches the related set ordered by full code, then sorts that set in a second
 * step and keeps the first reply's total.
 */
using Privotec.Core;
using Privotec.Core.Protocols;
using System;
using System.Collections.Generic;
using System.Reactive.Subjects;
using System.Threading.Tasks;

namespace DrabeTia.Page.BlocksFetchSecurityList
{
    public class FetchSecurityListByLinkCode : Interfaces.IFetchSecurityList
    {
        public async Task<SortedCollectionReplyData> FetchSecurityList(FetchSecurityListBySecurityOrBlock args)
        {
            Security linkCode = args.LinkCode;
            SortArgs sortArgs = args.SortArgs;
            // A null or bad link security, or bad sort arguments, give null before any request is
            // made.
            if (Security.IsNullOrBad(linkCode) || sortArgs.IsBad)
                return null;

            if (sortArgs.sort_by is IwencaiField || sortArgs.sort_by.Equals(QuoteFields.industry) || sortArgs.sort_by.Equals(QuoteFields.RiseLimitState) || sortArgs.sort_by.Equals(QuoteFields.RiseLimitType))
            {
                // Begin and count go to the server as 0 and the order key is full_code. The
                // caller's sortArgs, with its paging, is handed on to the second step instead.
                DataResponseV2 rspSecurities = await DataCenter.Current.RequestRelatedSecuritiesV2(linkCode, 0, 0, QuoteFields.full_code, sortArgs.order, sortArgs.excludeOption, sortArgs.excludeCodes, sortArgs.excludeBlockIds);
                SortedCollectionReplyData allSecurities = new SortedCollectionReplyData(rspSecurities);
                // An empty related set logs an error and returns null.
                if (allSecurities.securities.Count == 0)
                {
                    Logger.Error("板块成分股排名请求空包", true);
                    return null;
                }
                SortedCollectionReplyData replySortedSecurities;
                if (sortArgs.sort_by.Equals(QuoteFields.RiseLimitState) || sortArgs.sort_by.Equals(QuoteFields.RiseLimitType))
                {
                    // Rise-limit fields are ordered by FetchSecurityListHelper rather than by the
                    // server sort. The reply is made with total 0 and then corrected just below.
                    var resSecurities =await FetchSecurityListHelper.FetchRiseLimitSecurityListAsync(allSecurities.securities,sortArgs);
                    replySortedSecurities = new SortedCollectionReplyData(resSecurities, 0);
                }
                else
                {
                    IEnumerable<DataResponseV2> rspSortedSecurities = await DataCenter.Current.RequestSortedSecuritiesV2(allSecurities.securities, sortArgs,"",null);
                    replySortedSecurities = new SortedCollectionReplyData(rspSortedSecurities, sortArgs);
                }
                // The total comes from the unsorted first reply, so the page sees the count of all
                // related securities rather than the size of the sorted page.
                replySortedSecurities.total = allSecurities.total;
                return replySortedSecurities;
            }
            else
            {
                // Any other sort field is cast to QuoteField and sent with begin and count, so the
                // server sorts and pages in one request.
                DataResponseV2 rspV2 = await DataCenter.Current.RequestRelatedSecuritiesV2(linkCode, sortArgs.begin, sortArgs.count, sortArgs.sort_by as QuoteField, sortArgs.order, sortArgs.excludeOption, sortArgs.excludeCodes, sortArgs.excludeBlockIds);
                return new SortedCollectionReplyData(rspV2);
            }
        }
    }
}
