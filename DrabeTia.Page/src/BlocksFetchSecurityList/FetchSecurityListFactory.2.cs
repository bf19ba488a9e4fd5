/*
 * Picks and runs the strategy that turns a block or a linked security, plus sort and paging
 * arguments, into a SortedCollectionReplyData. FetchSecurityListFactory maps a Block to one
 * IFetchSecurityList: favourites, self-made blocks, the industry-type block, two market-view
 * blocks, or a default that asks the server for a block's sorted members. Each strategy either
 * pages an in-memory list itself when the sort field is QuoteFields.zero, or sends a member list
 * to DataCenter through SortSlidingWindowLimiter for sorting. Strategies return null on missing or
 * bad data rather than throwing, so callers must check for null.
 */
using System.Collections.Generic;
using Privotec.Core;
using DrabeTia.Page.Interfaces;
using System.Collections.Concurrent;
using DrabeTia.Glue;
using System.Threading.Tasks;
using System;
using DrabeTia.Page.Controller;
using Privotec.Core.Protocols;
using Avalonia.Controls;
using Privotec.Sdk.Misc.SlidingController;
using System.Linq;
using Privotec.Sdk.SelfBlock;

namespace DrabeTia.Page.BlocksFetchSecurityList
{

    /// <summary>
    /// Argument bag handed to every strategy; whichever of Block and LinkCode its constructor does
    /// not set stays null.
    /// </summary>
    public class FetchSecurityListBySecurityOrBlock
    {
        public Block Block { get; set; }
        /// <summary>
        /// The security whose related securities are listed; only FetchSecurityListByLinkCode reads
        /// it.
        /// </summary>
        public Security LinkCode { get; set; }
        public SortArgs SortArgs { get; set; }

        public FetchSecurityListBySecurityOrBlock(Block block, Security security, SortArgs args)
        {
            Block = block;
            LinkCode = security;
            SortArgs = args;
        }
        public FetchSecurityListBySecurityOrBlock(Block block, SortArgs args)
        {
            Block = block;
            SortArgs = args;
        }
        /// <summary>
        /// Leaves Block null, so this form suits only the linked-security strategy.
        /// </summary>
        public FetchSecurityListBySecurityOrBlock(Security security, SortArgs args)
        {
            LinkCode = security;
            SortArgs = args;
        }

    }
    /// <summary>
    /// block.id为我的自选 拉取行情数据
    /// </summary>
    public class FetchFavouriteSecurityList : IFetchSecurityList
    {
        /// <summary>
        /// Ignores args.Block and reads the favourites from the shared MainController.SelfStock
        /// model.
        /// </summary>
        public async Task<SortedCollectionReplyData> FetchSecurityList(FetchSecurityListBySecurityOrBlock args)
        {
            //自选股model
            var model = Controller.MainController.Instance.SelfStock;

            // No favourites yields null, not an empty reply.
            if (model.CurrentSecuities == null || !model.CurrentSecuities.Any())
            {
                Logger.Error("自选股数据为空", true);
                return null;
            }
            var sortargs = args.SortArgs;
            // The full favourite count is reported as total even when only a page is returned.
            int total = MainController.Instance.SelfStock.CurrentSecuities.Count;
            List<Security> selfStockList;
            // A sort field equal to QuoteFields.zero means no sorting: the stored order is kept
            // and paged locally.
            if (sortargs.sort_by.FieldID == QuoteFields.zero.FieldID)
            {
                // begin and count both 0 returns the model's own List instance rather than a copy.
                if (sortargs.begin == 0 && sortargs.count == 0)
                {
                    selfStockList = model.CurrentSecuities;
                }
                else
                {
                    // With 10 items, begin 8 and count 5 give GetRange(8, min(5, 2)) = items 8 and
                    // 9; begin 12 gives GetRange(10, max(0, -2)) = an empty page.
                    selfStockList = model.CurrentSecuities.GetRange(Math.Min(sortargs.begin, model.CurrentSecuities.Count), Math.Max(0, Math.Min(sortargs.count, model.CurrentSecuities.Count - sortargs.begin)));
                }
            }
            else
            {
                // Wrapped in a Func so the limiter decides when the request actually runs.
                Func<Task<IEnumerable<DataResponseV2>>> dataFunc = () => DataCenter.Current.RequestSortedSecuritiesV2(model.CurrentSecuities, sortargs, "");

                var datas = await SortSlidingWindowLimiter.CallAsync(dataFunc);
                // Only the first response's IsBad flag is checked.
                if (datas == null || datas.FirstOrDefault()?.IsBad == true)
                {
                    Logger.Error("板块成分股排名请求空包", true);
                    return null;
                }
                // total is left to what the SortedCollectionReplyData(datas, sortargs) constructor
                // derives.
                var sortedData = new SortedCollectionReplyData(datas, sortargs);
                return sortedData;
            }
            return new SortedCollectionReplyData(selfStockList, total);
        }
    }


    /// <summary>
    /// 自选 block拉取行情数据
    /// </summary>
    public class FetchSelfBlockSecurityList : IFetchSecurityList
    {
        /// <summary>
        /// Looks the block up in MainController.SelfBlocks by id; an unknown id falls through to
        /// null.
        /// </summary>
        public async Task<SortedCollectionReplyData> FetchSecurityList(FetchSecurityListBySecurityOrBlock args)
        {
            var blockItem = MainController.Instance.SelfBlocks.FirstOrDefault(t => t.Block.id == args.Block.id);
            if (blockItem !=null)
            {
                var total = blockItem.Securities.Count;
                List<Security> pageTruncated;                
                var sortargs = args.SortArgs;
                // Same local paging rule as the favourites: QuoteFields.zero keeps stored order.
                if (sortargs.sort_by.FieldID == QuoteFields.zero.FieldID)
                {
                    if (sortargs.begin == 0 && sortargs.count == 0)
                    {
                        //不指定 begin count时返回 全部数据
                        pageTruncated = blockItem.Securities;
                    }
                    else
                    {
                        // total is the block's member count, so the same clamping as in the
                        // favourites applies: begin past the end gives an empty page.
                        pageTruncated = blockItem.Securities.GetRange(Math.Min(sortargs.begin, total), Math.Max(0, Math.Min(sortargs.count, total - sortargs.begin)));
                    }
                    return new SortedCollectionReplyData(pageTruncated, total);
                }
                else
                {
                    // Any other sort field sends the whole member list for sorting, rate-limited
                    // through SortSlidingWindowLimiter.
                    Func<Task<IEnumerable<DataResponseV2>>> dataFunc = () => DataCenter.Current.RequestSortedSecuritiesV2(blockItem.Securities, sortargs, "");
                    var datas = await SortSlidingWindowLimiter.CallAsync(dataFunc);
                    if (datas == null || datas.FirstOrDefault()?.IsBad == true)
                    {
                        Logger.Error("板块成分股排名请求空包", true);
                        return null;
                    }
                    var sortedData = new SortedCollectionReplyData(datas, sortargs);
                    return sortedData;
                }
            }
            return null;
        }
    }

    public class FetchSecurityListByBlockId : IFetchSecurityList
    {
        public async Task<SortedCollectionReplyData> FetchSecurityList(FetchSecurityListBySecurityOrBlock args)
        {
            // The server pages and sorts the block itself, keyed only by Block.id and the sort
            // arguments.
            Func<Task<DataResponseV2>> dataFunc = () => DataCenter.Current.RequestSortedCollectionV2(args.Block.id, args.SortArgs, "");

            var data = await SortSlidingWindowLimiter.CallAsync(dataFunc);
            // Both a null reply and one flagged IsBad produce null.
            if (data == null || data.IsBad)
            {
                Logger.Error("板块成分股排名请求空包", true);
                return null;
            }
            var sortedData = new SortedCollectionReplyData(data);
            return sortedData;
        }
    }
    public class FetchSecurityListByLinkCode : IFetchSecurityList
    {
        /// <summary>
        /// Lists securities related to LinkCode; sorting by certain fields cannot be done by the
        /// related-securities request itself.
        /// </summary>
        public async Task<SortedCollectionReplyData> FetchSecurityList(FetchSecurityListBySecurityOrBlock args)
        {
            var security = args.LinkCode;
            var sortargs = args.SortArgs;
            // A null or bad security, or bad sort arguments, return null without any request.
            if (Security.IsNullOrBad(security) || sortargs.IsBad)
            {
                return null;
            }
            // For Iwencai fields, industry and the two rise-limit fields, the whole related list
            // is fetched first and sorted in a second step.
            if (sortargs.sort_by is IwencaiField || sortargs.sort_by.Equals(QuoteFields.industry)
                || sortargs.sort_by.Equals(QuoteFields.RiseLimitState) || sortargs.sort_by.Equals(QuoteFields.RiseLimitType))
            {
                // begin 0, count 0 and full_code order fetch every related security, with the
                // caller's exclusion options still applied.
                var data = await DataCenter.Current.RequestRelatedSecuritiesV2(
                    security,
                    0, 0,
                    QuoteFields.full_code,
                    sortargs.order,
                    sortargs.excludeOption,
                    sortargs.excludeCodes,
                    sortargs.excludeBlockIds);
                var allSecurities = new SortedCollectionReplyData(data);
                // An empty related list returns null.
                if (allSecurities.securities.Count == 0)
                {
                    Logger.Error("板块成分股排名请求空包", true);
                    return null;
                }
                SortedCollectionReplyData sortedSecurities;
                if (sortargs.sort_by.Equals(QuoteFields.RiseLimitState)
                || sortargs.sort_by.Equals(QuoteFields.RiseLimitType))
                {
                    // Rise-limit fields are sorted by the helper; the 0 passed as total is
                    // replaced at the end.
                    var sortedQuote = await FetchSecurityListHelper.FetchRiseLimitSecurityListAsync(allSecurities.securities, sortargs);

                    sortedSecurities = new SortedCollectionReplyData(sortedQuote, 0);
                }
                else
                {
                    Func<Task<IEnumerable<DataResponseV2>>> dataFunc = () => DataCenter.Current.RequestSortedSecuritiesV2(allSecurities.securities, sortargs, "");

                    var datas = await SortSlidingWindowLimiter.CallAsync(dataFunc);
                    // Only a null reply is rejected here; the IsBad check used elsewhere is not
                    // applied.
                    if (datas == null)
                    {
                        Logger.Error("板块成分股排名请求空包", true);
                        return null;
                    }
                    sortedSecurities = new SortedCollectionReplyData(datas, sortargs);
                }
                // total comes from the full related list, so it reflects all members, not the size
                // of the sorted page.
                sortedSecurities.total = allSecurities.total;
                return sortedSecurities;
            }
            // Other fields let the server sort and page directly; count is cast to short, so it
            // must fit in 16 bits.
            var sorteddata = await DataCenter.Current.RequestRelatedSecuritiesV2(security, sortargs.begin, (short)sortargs.count, sortargs.sort_by as QuoteField, sortargs.order, sortargs.excludeOption, sortargs.excludeCodes, sortargs.excludeBlockIds);
            return new SortedCollectionReplyData(sorteddata);
        }
    }


    /// <summary>
    /// 拉取排名函数 返回所有成分股
    /// </summary>
    public class FetchSecurityListByV3 : IFetchSecurityList
    {
        /// <summary>
        /// Members come from a realtime stat selection for the two market-view blocks; any other
        /// block yields an empty list.
        /// </summary>
        public async Task<SortedCollectionReplyData> FetchSecurityList(FetchSecurityListBySecurityOrBlock args)
        {
            var block = args.Block;
            List<Security> allSecurities;//所有成分股
            // The same three formulas are sent for both market-view blocks; only the selection id
            // differs.
            List<string> formulaList = new List<string>() { "33()", "17()", "22()" };
            if (block == Blocks.MarketView_ZTGG)
            {
                var stats = await DataCenter.Current.RequestStatSelectRealtimeV3(formulaList, "1073876040");
                // Only the keys of the realtime reply are used, as the member list.
                allSecurities = new RealtimeReplyDataV3(stats).data.Keys.ToList();
            }
            else if (block == Blocks.MarketView_ZBGG)
            {
                var stats = await DataCenter.Current.RequestStatSelectRealtimeV3(formulaList, "1073876042");
                allSecurities = new RealtimeReplyDataV3(stats).data.Keys.ToList();
            }
            else
            {
                allSecurities = new List<Security>();
            }

            // No members returns an empty, non-null reply with total 0, unlike the other
            // strategies' null.
            if (allSecurities.Count == 0)
            {
                return new SortedCollectionReplyData(allSecurities, 0);
            }
            var sortargs = args.SortArgs;
            if (sortargs.sort_by.Equals(QuoteFields.RiseLimitState)
                || sortargs.sort_by.Equals(QuoteFields.RiseLimitType))
            {
                var sortedQuote = await FetchSecurityListHelper.FetchRiseLimitSecurityListAsync(allSecurities, sortargs);
                // total is the member count, not the size of the sorted result.
                return new SortedCollectionReplyData(sortedQuote, allSecurities.Count);
            }
            else
            {
                Func<Task<IEnumerable<DataResponseV2>>> dataFunc = () => DataCenter.Current.RequestSortedSecuritiesV2(allSecurities, sortargs, "");

                var datas = await SortSlidingWindowLimiter.CallAsync(dataFunc);
                if (datas == null || datas.FirstOrDefault()?.IsBad == true)
                {
                    Logger.Error("板块成分股排名请求空包", true);
                    return null;
                }
                // The initializer overwrites whatever total the constructor set with the member
                // count.
                var sortedData = new SortedCollectionReplyData(datas, sortargs)
                {
                    total = allSecurities.Count
                };
                return sortedData;
            }

        }
    }

    /// <summary>
    /// Maps a block to the strategy that fetches its member list and remembers that choice for
    /// later lookups.
    /// </summary>
    public class FetchSecurityListFactory
    {
        private readonly IFetchSecurityList _defaultFetchSecurityList;
        /// <summary>
        /// Created when the type initializes; the constructor is public, so other instances keep
        /// their own separate cache.
        /// </summary>
        private static FetchSecurityListFactory _instance { get; } = new FetchSecurityListFactory();


        public static FetchSecurityListFactory Instance => _instance;

        public FetchSecurityListFactory()
        {
            _defaultFetchSecurityList = new FetchSecurityListByBlockId();
        }


        /// <summary>
        /// Maps each strategy instance to the blocks it has been chosen for; membership uses
        /// List.Contains, so Block equality decides a hit.
        /// </summary>
        private ConcurrentDictionary<IFetchSecurityList, List<Block>> ifetchDic = new ConcurrentDictionary<IFetchSecurityList, List<Block>>();
        /// <summary>
        /// Guards the check-then-add on the per-strategy List, which ConcurrentDictionary itself
        /// does not protect.
        /// </summary>
        object lockDic = new object();
        public IFetchSecurityList DefaultFetchSecurityList => _defaultFetchSecurityList;

        /// <summary>
        /// Returns a cached strategy if any registered list already contains the block; otherwise
        /// it picks one by block kind and registers it.
        /// </summary>
        public IFetchSecurityList GetIFetchSecurityList(Block block)
        {

            //已经注册 字典中存在了
            foreach (KeyValuePair<IFetchSecurityList, List<Block>> kv in ifetchDic)
            {
                if (kv.Value.Contains(block))
                {
                    return kv.Key;
                }
            }
            //匹配第一次需要查的块查询服务
            IFetchSecurityList newRegisterIfetch = null;
            // my_favourite and industry_type are tested before IsSelfBlock, so they win if a block
            // matches more than one test.
            if (block.Equals(Blocks.my_favourite))
            {
                newRegisterIfetch = new FetchFavouriteSecurityList();
            }
            else if (block.Equals(Blocks.industry_type))
            {
                newRegisterIfetch = new FetchSecurityListByLinkCode();
            }
            else if (block.Equals(Blocks.MarketView_ZBGG) || block.Equals(Blocks.MarketView_ZTGG))
            {
                newRegisterIfetch = new FetchSecurityListByV3();
            }
            else if (block.IsSelfBlock())
            {
                newRegisterIfetch = new FetchSelfBlockSecurityList();
            }
            else
            {
                // Every other block gets the shared default, which is never registered in
                // ifetchDic.
                return _defaultFetchSecurityList;
            }
            lock (lockDic)
            {
                if (!ifetchDic.ContainsKey(newRegisterIfetch))
                {
                    ifetchDic[newRegisterIfetch] = new List<Block>();
                }
                if (!ifetchDic[newRegisterIfetch].Contains(block))
                {
                    ifetchDic[newRegisterIfetch].Add(block);
                }
            }
            // The new instance is returned after registration, so the next lookup for this block
            // finds it in the loop above.
            return newRegisterIfetch;
        }

    }
}
