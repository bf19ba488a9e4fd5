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
                // Slices only when the whole window fits. For example, 7 priced entries with begin
                // 5 and count 5 need 10, so all 7 are returned instead.
                if (LocalSecurities != null && args.SortArgs.begin >= 0 && args.SortArgs.count > 0 && LocalSecurities.Count >= args.SortArgs.begin + args.SortArgs.count)
                {
                    var securities = LocalSecurities.GetRange(args.SortArgs.begin, args.SortArgs.count);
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
                    var securities = LocalSecurities.GetRange(args.SortArgs.begin, Math.Min(args.SortArgs.count, total - args.SortArgs.begin));
                    sortedCollectionReplyData = new SortedCollectionReplyData(securities, total);
                }
            }
            else if (LocalSecurities != null)
            {
                var response = await DataCenter.Current.RequestSortedSecuritiesV2(LocalSecurities as IEnumerable<Security>, args.SortArgs);
                // The fallback is built before the reply is checked. A list shorter than count is
                // returned whole rather than sliced.
                var defautSecurities = TotalCount < args.SortArgs.count ? LocalSecurities.ToList() : LocalSecurities.GetRange(args.SortArgs.begin, Math.Min(args.SortArgs.count, TotalCount - args.SortArgs.begin));
                if (response == null || response.FirstOrDefault().IsBad)
                {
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
