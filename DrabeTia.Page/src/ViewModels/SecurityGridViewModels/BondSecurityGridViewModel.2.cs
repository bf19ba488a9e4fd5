/*
 * Serves pages of a block's securities sorted by computed bond fields, and defers every other sort
 * field to the base grid model. For six computed fields it fetches the block's members through the
 * rate-limited sorted-collection request and loads the active sort field's realtime values. It
 * then sorts the whole list locally with SpecialFieldComparer and slices out the requested page.
 * For ZGIndustry it maps members through NewUndirectedGraph.Instance.Query, asks for an
 * industry-sorted order, and maps each result back to a block member. ReplySecurityList keeps the
 * current page, which GetZhIndustryData later reads to fill the industry column.
 */
using Privotec.Core;
using Privotec.Core.Protocols;
using DrabeTia.Glue;
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Avalonia.Threading;
using Privotec.Core.Extension;
using Privotec.Sdk;
using DynamicData;
using Privotec.Sdk.Misc.SlidingController;
using DrabeTia.Page.Controller;

namespace DrabeTia.Page.ViewModels.SecurityGridViewModels
{
    /// <summary>
    /// 一级板块沪深可转债专用GridModel数据层
    /// </summary>
    public class BondSecurityGridViewModel : SecurityGridViewModel
    {
        public override async Task<SortedCollectionReplyData> GetSortedCollectionReplyData()
        {
            // Hidden grids and incomplete or out-of-range request parameters yield null, so no
            // request is sent.
            if (!_isShow || RequestBlock.IsBad() || RequestBlock.IsBad || RequestBeginValue < 0 || RequestStepLength <= 0 || RequestSortField == null)
            {
                return null;
            }

            // These fields are sorted over the entire block on the client, so every page request
            // re-fetches and re-sorts the full membership.
            if (RequestSortField.Equals(QuoteFields.ZGJC) || RequestSortField.Equals(QuoteFields.ZGZF) || RequestSortField.Equals(QuoteFields.ZGJZ) || RequestSortField.Equals(QuoteFields.ZGYJ) || RequestSortField.Equals(QuoteFields.QQJZ) || RequestSortField.Equals(QuoteFields.TLKJ))
            {
                var answer = await RequestBondsSortSecuritesList();
                int begin = Convert.ToInt32(RequestBeginValue);
                int count = Convert.ToInt32(RequestStepLength);
                // Clamping keeps GetRange in bounds: with 60 members, begin 50 and count 30 give
                // GetRange(50, 10); begin 70 becomes 60 with count 0, giving an empty page.
                begin = Math.Min(begin, answer.Count);
                count = Math.Min(count, answer.Count - begin);
                var range = answer.GetRange(begin, count);
                ReplySecurityList = range;

                // The total is the full member count rather than the page size, so the grid can
                // size its scroll range.
                return new SortedCollectionReplyData(range, answer.Count);
            }
            else if (RequestSortField.Equals(QuoteFields.ZGIndustry))
            {
                int begin = Convert.ToInt32(RequestBeginValue);
                int count = Convert.ToInt32(RequestStepLength);
                // These args carry the page window and exclusions; the helper replaces sort_by
                // with the industry field.
                SortArgs args = new SortArgs(begin, count, RequestSortOrder, RequestSortField, RequestExcludeOption, RequestExcludeCodes, RequestExcludeBlockIds);
                var data = await RequestZGIndustrySortSecuritesList(args);
                // A null result means the helper caught an exception.
                if (data == null)
                {
                    return null;
                }

                ReplySecurityList = data.securities;
                return data;
            }

            return await base.GetSortedCollectionReplyData();
        }
        
        public override async Task GetWatchListPanelData(CancellationToken? token)
        {
            // The base load runs first so that ReplySecurityList holds the current page before
            // industry values are looked up for it.
            await base.GetWatchListPanelData(token);
            if (RequestSecurityField.Any(item => item.Field.Equals(QuoteFields.ZGIndustry)))
            {
                // Industry values go to the grid through a separate column update, not through the
                // base watch-list reply.
                GetZhIndustryData();
                token?.ThrowIfCancellationRequested();
            }
        }

        /// <summary>
        /// 转债模块内，进入八大面板，排序方式，并定位到相应的转债
        /// </summary>
        public override async Task JumpToSelectionSecurity()
        {
            if (RequestSortField.Equals(QuoteFields.ZGJC) || RequestSortField.Equals(QuoteFields.ZGZF) || RequestSortField.Equals(QuoteFields.ZGJZ) || RequestSortField.Equals(QuoteFields.ZGYJ) || RequestSortField.Equals(QuoteFields.QQJZ) || RequestSortField.Equals(QuoteFields.TLKJ))
            {
                // The whole sorted list, not one page, is handed over so the list view can locate
                // the selected security anywhere in it.
                var answer = await RequestBondsSortSecuritesList();
                int begin = Convert.ToInt32(RequestBeginValue);
                int count = Convert.ToInt32(RequestStepLength);
                SortedCollectionReplyData srcd = new SortedCollectionReplyData(answer, answer.Count);
                MainController.Instance.MainViewModel.QuoteViewModel.SecurityListViewModel.SetWatchList(srcd, RequestBlock, SelectionSecurity);
                MainController.Instance.NavigateTo(1);
            }
            else if (RequestSortField.Equals(QuoteFields.ZGIndustry))
            {
                int begin = Convert.ToInt32(RequestBeginValue);
                int count = Convert.ToInt32(RequestStepLength);
                // Begin and count are 0 here; passing true makes the helper set count to the full
                // member count.
                SortArgs args = new SortArgs(0, 0, RequestSortOrder, RequestSortField, RequestExcludeOption, RequestExcludeCodes, RequestExcludeBlockIds);
                var data = await RequestZGIndustrySortSecuritesList(args, true);
                MainController.Instance.MainViewModel.QuoteViewModel.SecurityListViewModel.SetWatchList(data, RequestBlock, SelectionSecurity);
                MainController.Instance.NavigateTo(1);
            }
            else
            {
                await base.JumpToSelectionSecurity();
            }
        }

        /// <summary>
        /// 转债排序中的排名字段，计算中证行业分类从可转债二级板块各分类
        /// </summary>
        /// <returns></returns>
        private async Task GetZhIndustryData()
        {
            // One row is built per security on the current page, whether or not an industry value
            // is found.
            List<WatchListData> result = new List<WatchListData>();
            var query = NewUndirectedGraph.Instance.Query(ReplySecurityList);
            var industryAnswer = await DataCenter.Current.RequestBelongIndustryNameV2(query);
            try
            {
                var resp = new RealtimeReplyData(industryAnswer);
                foreach (var s in ReplySecurityList)
                {
                    // The industry reply is keyed by the mapped security, while each row keeps the
                    // original security.
                    Security s2 = NewUndirectedGraph.Instance.BondsQuery(s);

                    WatchListData data = new WatchListData();
                    data.WatchDataList = new ObservableCollection<SecurityWatchData>();
                    data.Security = s;

                    // Rows whose mapped security is missing from the reply, or lacks an industry
                    // value, are added with an empty WatchDataList.
                    if (resp.data.Keys.Contains(s2) && resp.data[s2].TryGetValue(QuoteFields.industry, out var getValue))
                    {
                        SecurityWatchData watch = new SecurityWatchData();
                        watch.FieldInfo = QuoteFields.ZGIndustry;
                        watch.FieldValue = getValue.ToString();
                        data.WatchDataList.Add(watch);
                    }

                    result.Add(data);
                }

                // DataReplyColumn runs on the Avalonia UI thread because it updates the grid's
                // bound data.
                await Dispatcher.UIThread.InvokeAsync(() =>
                {
                    DataReplyColumn(result);
                });
            }
            catch (Exception)
            {
                /* ignore */
            }
        }

        /// <summary>
        /// Returns every member of RequestBlock sorted by RequestSortField in RequestSortOrder, or
        /// an empty list on a null reply or an exception.
        /// </summary>
        private async Task<List<Security>> RequestBondsSortSecuritesList()
        {
            try
            {
                // Only the keys of this reply are used; the descending-by-latest order is
                // discarded by the local sort below.
                SortArgs secargs = new SortArgs(0, 0, SortOrder.descending, QuoteFields.latest);
                Func<Task<DataResponseV2>> action = async () => await DataCenter.Current.RequestSortedCollectionV2(RequestBlock.id, secargs);
                // The request goes through SortSlidingWindowLimiter, which paces sorted-collection
                // calls.
                var answer = await SortSlidingWindowLimiter.CallAsync(action);
                if (answer == null)
                {
                    return new List<Security>();
                }

                var replyData = new RealtimeReplyData(answer);
                List<Security> allSecurities = replyData.data.Keys.ToList();

                List<QuoteField> requestFields = new List<QuoteField>();
                // Only the active sort field is fetched, since the comparer reads nothing else.
                requestFields.Add(RequestSortField as QuoteField);
                var resp = await DataCenter.Current.RequestRealtimeV2(allSecurities, requestFields);
                var replyData2 = new RealtimeReplyData(resp, allSecurities, requestFields);
                resp.Reset();

                // The comparer sorts bad values and "--" after all others in either direction.
                allSecurities.Sort(new SpecialFieldComparer(replyData2.data, RequestSortOrder == SortOrder.descending, RequestSortField as QuoteField));

                return allSecurities;
            }
            catch (Exception e)
            {
                // An exception yields an empty list, so callers see an empty page with a total of
                // 0.
                Logger.Error("特殊计算字段排序失败" + e);
            }

            return new List<Security>();
        }

        /// <summary>
        /// Returns block members in industry order, limited to the window in args unless
        /// isRequestAll is set; returns null on an exception.
        /// </summary>
        private async Task<SortedCollectionReplyData> RequestZGIndustrySortSecuritesList(SortArgs args, bool isRequestAll = false)
        {
            try
            {
                SortArgs secargs = new SortArgs(0, 0, SortOrder.descending, QuoteFields.latest);
                Func<Task<DataResponseV2>> action = async () => await DataCenter.Current.RequestSortedCollectionV2(RequestBlock.id, secargs);
                var answer = await SortSlidingWindowLimiter.CallAsync(action);
                // A null reply gives an empty result with total 0, unlike the null returned on an
                // exception.
                if (answer == null)
                {
                    var data1 = new SortedCollectionReplyData(new List<Security>(), 0);
                    return data1;
                }

                var replyData = new RealtimeReplyData(answer);
                List<Security> allSecurities = replyData.data.Keys.ToList();
                
                var query = NewUndirectedGraph.Instance.Query(allSecurities);

                // The caller's sort field is overwritten here, so the industry request always
                // sorts by QuoteFields.industry.
                args.sort_by = QuoteFields.industry;
                if (isRequestAll)
                {
                    args.count = allSecurities.Count;
                }

                var task1 = DataCenter.Current.RequestIndustrySortedSecuritiesV2(query, args);
                var dat1 = new SortedCollectionReplyData(await task1, args);

                var result = new List<Security>();
                // Each returned security is mapped back to the first of its query results that is
                // a block member not yet listed, so the result keeps the industry order and holds
                // no duplicates.
                foreach (var sec in dat1.securities)
                {
                    foreach (var s in NewUndirectedGraph.Instance.Query(sec))
                    {
                        if (allSecurities.Contains(s) && !result.Contains(s))
                        {
                            result.Add(s);
                            break;
                        }
                    }
                }

                // The total is the block's member count, not the number of mapped results, so
                // paging spans the whole block.
                var data = new SortedCollectionReplyData(result, allSecurities.Count);
                return data;
            }
            catch (Exception e)
            {
                Logger.Warning("特殊计算字段排序失败" + e);
            }

            return null;
        }
    }
}
