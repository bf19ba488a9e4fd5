/*
 * Serves a caller-supplied list of securities, sorted and paged without a block request.
 * FetchSecurityList takes one of three paths. When is_optionexeprice is set, it sorts LocalData by
 * exercise price and rewrites LocalSecurities. When the sort field is QuoteFields.zero, it pages
 * LocalSecurities in their stored order. Otherwise it asks DataCenter for a server-side ranking of
 * LocalSecurities and falls back to a local slice if the reply is empty or bad. LocalSecurities,
 * and LocalData for the option path, must be filled before the call.
 */
using Privotec.Core;
using Privotec.Core.Extension;
using Privotec.Core.Protocols;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace DrabeTia.Page.BlocksFetchSecurityList
{
    public class FetchSecurityListByLocal : Interfaces.IFetchSecurityList, Interfaces.ILocalSecurityList
    {
        /// <summary>
        /// Null until assigned; when it is null and the option flag is off, FetchSecurityList
        /// returns null.
        /// </summary>
        public List<Security> LocalSecurities { get; set; }

        public Dictionary<Security, Dictionary<Field, object>> LocalData { get; set; } = new Dictionary<Security, Dictionary<Field, object>>();
        public int TotalCount => LocalSecurities.Count;

        /// <summary>
        /// When true, ordering always uses exercise price and ignores SortArgs.sort_by.
        /// </summary>
        public bool is_optionexeprice = false;

        public async Task<SortedCollectionReplyData> FetchSecurityList(FetchSecurityListBySecurityOrBlock args)
        {
            SortedCollectionReplyData sortedCollectionReplyData = null;
            if (this.is_optionexeprice == true)
            {
                // Every LocalData entry must hold an exercise price value. Entries showing "--"
                // are dropped, so TotalCount afterwards counts only priced entries.
                var OtherEffectivePoolData = LocalData.Where(q => q.Value[QuoteFields.exerciseprice].ValueAsString() != "--").ToDictionary(q => q.Key, q => q.Value);
                if (args.SortArgs.order != default(SortOrder))
                {
                    LocalSecurities = OtherEffectivePoolData.OrderByDescending(q => q.Value[QuoteFields.exerciseprice].ValueAsDouble()).ToDictionary(q => q.Key, q => q.Value).Keys.ToList();
                }
                else
                {
                    LocalSecurities = OtherEffectivePoolData.OrderBy(q => q.Value[QuoteFields.exerciseprice].ValueAsDouble()).ToDictionary(q => q.Key, q => q.Value).Keys.ToList();
                }
                // Slices when begin lies within the list, clamping the count. For example, 7 priced
                // entries with begin 5 and count 5 give the last 2.
                if (LocalSecurities != null && args.SortArgs.begin >= 0 && args.SortArgs.count > 0 && LocalSecurities.Count > args.SortArgs.begin)
                {
                    var securities = LocalSecurities.GetRange(args.SortArgs.begin, Math.Min(args.SortArgs.count, LocalSecurities.Count - args.SortArgs.begin));
                    sortedCollectionReplyData = new SortedCollectionReplyData(securities, TotalCount);
                }
                else
                {
                    sortedCollectionReplyData = new SortedCollectionReplyData(LocalSecurities, TotalCount);
                }
            }
            else if (LocalSecurities != null && args.SortArgs.sort_by.FieldID == QuoteFields.zero.FieldID)
            {
                var total = TotalCount;
                // A begin of 0 with a count of 0 means the whole list. Otherwise the count is
                // clamped, so 10 items with begin 8 and count 5 give 2.
                if (args.SortArgs.begin == 0 && args.SortArgs.count == 0)
                {
                    sortedCollectionReplyData = new SortedCollectionReplyData(LocalSecurities, total);
                }
                else
                {
                    var securities = LocalSecurities.GetRange(Math.Min(args.SortArgs.begin, total), Math.Max(0, Math.Min(args.SortArgs.count, total - args.SortArgs.begin)));
                    sortedCollectionReplyData = new SortedCollectionReplyData(securities, total);
                }
            }
            else if (LocalSecurities != null)
            {
                var response = await DataCenter.Current.RequestSortedSecuritiesV2(LocalSecurities, args.SortArgs);
                // The fallback is built only when the reply is empty or bad, as a clamped local slice.
                if (response == null || !response.Any() || response.First().IsBad)
                {
                    var start = Math.Min(Math.Max(args.SortArgs.begin, 0), TotalCount);
                    var defautSecurities = LocalSecurities.GetRange(start, Math.Max(0, Math.Min(args.SortArgs.count, TotalCount - start)));
                    Privotec.Core.Protocols.Logger.Error("FetchSecurityListByLocal 板块成分股排名请求空包", true);
                    sortedCollectionReplyData = new SortedCollectionReplyData(defautSecurities, TotalCount);
                }
                else
                {
                    sortedCollectionReplyData = new SortedCollectionReplyData(response, args.SortArgs);
                }
            }
            return sortedCollectionReplyData;
        }

    }
}
