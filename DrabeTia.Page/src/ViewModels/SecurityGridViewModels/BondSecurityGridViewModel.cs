/*
 * Sorts bond lists by fields that the sorted-collection request does not order directly, and adds
 * an industry column to the shown rows. For ZGJC, ZGZF, ZGJZ, ZGYJ, QQJZ and TLKJ it fetches every
 * security in the block, requests that one field for all of them, sorts locally with
 * SpecialFieldComparer and pages the result with Skip and Take. For ZGIndustry it maps the block's
 * securities through NewUndirectedGraph.Instance.Query, gets an industry-sorted list and maps each
 * entry back to one security of the block. Any other field goes to the base class. After the base
 * watch-list data arrives, industry names for ReplySecurityList are fetched and handed to the grid
 * on the UI thread.
 */
using Avalonia.Collections;
using DynamicData;
using Privotec.Core;
using Privotec.Core.Extension;
using Privotec.Core.Protocols;
using Privotec.SelfStock.Common;
using DrabeTia.Glue;
using DrabeTia.Page.BlocksFetchSecurityList;
using DrabeTia.Page.Controller;
using Newtonsoft.Json.Linq;
using ReactiveUI;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Threading;
using System.Threading.Tasks;
using DrabeTia.Util;
using DrabeTia.Util.Inherit;
using Field = Privotec.Core.Field;

namespace DrabeTia.Page.ViewModels.SecurityGridViewModels
{
    /// <summary>
    /// GetSortedCollectionReplyData and JumpToSelectionSecurity test the same six special fields;
    /// keeping the two lists identical keeps each page and the jump target in the same order.
    /// </summary>
    public class BondSecurityGridViewModel : SecurityGridViewModel
    {
        public override async Task<SortedCollectionReplyData> GetSortedCollectionReplyData()
        {
            // Returns null without any request while the grid is hidden or the window is invalid:
            // a negative start, a step of zero or less, or no sort field.
            if (!_isShow || RequestBlock.IsBad() || RequestBlock.IsBad || RequestBeginValue < 0 || RequestStepLength <= 0 || RequestSortField == null)
            {
                return null;
            }

            // The whole block is fetched and sorted on every call, then sliced. Example: begin 40
            // and count 20 over 130 securities return items 40 to 59 with a total of 130.
            if (RequestSortField.Equals(QuoteFields.ZGJC) || RequestSortField.Equals(QuoteFields.ZGZF) || RequestSortField.Equals(QuoteFields.ZGJZ) || RequestSortField.Equals(QuoteFields.ZGYJ) || RequestSortField.Equals(QuoteFields.QQJZ) || RequestSortField.Equals(QuoteFields.TLKJ))
            {
                var securities = await RequestBondsSortSecuritesList();
                int begin = Convert.ToInt32(RequestBeginValue);
                int count = Convert.ToInt32(RequestStepLength);
                var targetSecurities = securities.Skip(begin).Take(count).ToList();

                // ReplySecurityList holds only the visible page; GetZhIndustryData reads it later
                // to know which rows need industry names.
                ReplySecurityList = targetSecurities;
                return new SortedCollectionReplyData(targetSecurities, securities.Count);
            }
            // The industry sort is done by the request, so the window and exclusion options go
            // into SortArgs instead of being sliced here.
            if (RequestSortField.Equals(QuoteFields.ZGIndustry))
            {
                int begin = Convert.ToInt32(RequestBeginValue);
                int count = Convert.ToInt32(RequestStepLength);
                SortArgs sortArgs = new SortArgs(begin, count, RequestSortOrder, RequestSortField, RequestExcludeOption,
                    RequestExcludeCodes, RequestExcludeBlockIds);

                var replyData = await RequestZGIndustrySortSecuritesList(sortArgs);

                // A null reply means the request threw and was logged, and the caller gets null
                // just as for invalid input.
                if (replyData == null)
                {
                    return null;
                }

                ReplySecurityList = replyData.securities;
                return replyData;
            }

            return await base.GetSortedCollectionReplyData();
        }

        public override async Task GetWatchListPanelData(CancellationToken? token)
        {
            // The base data is loaded first because the industry lookup reads ReplySecurityList,
            // and the lookup runs only when ZGIndustry is among the shown fields.
            await base.GetWatchListPanelData(token);

            var hasZGIndustryField = RequestSecurityField.Any(item => item.Field.Equals(QuoteFields.ZGIndustry));

            if (hasZGIndustryField)
            {
                await GetZhIndustryData();
                token?.ThrowIfCancellationRequested();
            }
        }


        /// <summary>
        /// For the special fields, the jump builds the full ordered list instead of one page, gives
        /// it to the quote view's security list with the block and current selection, then calls
        /// NavigateTo(1).
        /// </summary>
        public override async Task JumpToSelectionSecurity()
        {
            if (RequestSortField.Equals(QuoteFields.ZGJC) || RequestSortField.Equals(QuoteFields.ZGZF) || RequestSortField.Equals(QuoteFields.ZGJZ) || RequestSortField.Equals(QuoteFields.ZGYJ) || RequestSortField.Equals(QuoteFields.QQJZ) || RequestSortField.Equals(QuoteFields.TLKJ))
            {
                var securities = await RequestBondsSortSecuritesList();
                int begin = Convert.ToInt32(RequestBeginValue);
                int count = Convert.ToInt32(RequestStepLength);
                var replyData = new SortedCollectionReplyData(securities, securities.Count);
                MainController.Instance.MainViewModel.QuoteViewModel.SecurityListViewModel.SetWatchList(replyData, RequestBlock, SelectionSecurity);

                MainController.Instance.NavigateTo(1);
            }
            else if (RequestSortField.Equals(QuoteFields.ZGIndustry))
            {
                int begin = Convert.ToInt32(RequestBeginValue);
                int count = Convert.ToInt32(RequestStepLength);
                // Start and count are zero here; passing true makes the request count become the
                // block's size, so every security comes back.
                SortArgs sortArgs = new SortArgs(0, 0, RequestSortOrder, RequestSortField, RequestExcludeOption,
                    RequestExcludeCodes, RequestExcludeBlockIds);

                var replyData = await RequestZGIndustrySortSecuritesList(sortArgs, true);
                MainController.Instance.MainViewModel.QuoteViewModel.SecurityListViewModel.SetWatchList(replyData, RequestBlock, SelectionSecurity);

                MainController.Instance.NavigateTo(1);
            }
            else
            {
                await base.JumpToSelectionSecurity();
            }
        }

        /// <summary>
        /// Builds one row per security in ReplySecurityList, each with a single ZGIndustry column
        /// when the reply holds an industry value for that security's BondsQuery mapping, and an
        /// empty row otherwise, so the row count always equals the list size. Exceptions thrown
        /// after the industry request returns are caught and dropped, leaving the column unchanged.
        /// </summary>
        private async Task GetZhIndustryData()
        {
            List<WatchListData> result = new List<WatchListData>();
            var securityList = ReplySecurityList;
            var zgIndustrySecurities = NewUndirectedGraph.Instance.Query(securityList);

            var zgIndustryNameRsp = await DataCenter.Current.RequestBelongIndustryNameV2(zgIndustrySecurities, tier: "");
            try
            {
                var zgIndustryResult = new RealtimeReplyData(zgIndustryNameRsp);

                foreach (var security in securityList)
                {
                    var undenilySecurity = NewUndirectedGraph.Instance.BondsQuery(security);
                    var row = new WatchListData();
                    row.WatchDataList = new PrivotecObservableCollection<SecurityWatchData>();

                    row.Security = security;

                    // The reply is keyed by the mapped security, not the listed one, so the lookup
                    // uses undenilySecurity and reads the value stored under the industry field.
                    if (zgIndustryResult.data.Keys.Contains(undenilySecurity) &&
                        zgIndustryResult.data[undenilySecurity]
                            .TryGetValue(QuoteFields.industry, out var industry))
                    {
                        var column = new SecurityWatchData();

                        column.FieldInfo = QuoteFields.ZGIndustry;
                        column.FieldValue = industry.ToString();

                        row.WatchDataList.Add(column);
                    }

                    result.Add(row);
                }

                // The rows are built off the UI thread and only handed to DataReplyColumn on the
                // Avalonia UI thread.
                await Avalonia.Threading.Dispatcher.UIThread.InvokeAsync(() => { DataReplyColumn(result); });
            }
            catch (Exception ex)
            {
                //ignore
            }
        }

        /// <summary>
        /// A sorted-collection request with start 0 and count 0, ordered by latest, is used only
        /// for its keys, which give the block's securities. RequestSortField is then requested for
        /// all of them in one realtime call, and the list is sorted in place in RequestSortOrder.
        /// On any exception it logs an error and returns an empty list, so callers get a total of 0
        /// rather than null.
        /// </summary>
        private async Task<List<Security>> RequestBondsSortSecuritesList()
        {
            try
            {
                SortArgs secargs = new SortArgs(0, 0, SortOrder.Descending,
                    QuoteFields.latest,
                    ExcludeOption.Undefined, null, ExcludeBlockIds.Undefined);

                var sortedResponse = await DataCenter.Current.RequestSortedCollectionV2(RequestBlock.id, secargs, tier: "");
                var sortedDataReply = new RealtimeReplyData(sortedResponse);

                var allSecurities = sortedDataReply.data.Keys.ToList();

                List<QuoteField> requestFields = new List<QuoteField>();

                requestFields.Add(RequestSortField as QuoteField);

                var targetResponse = await DataCenter.Current.RequestRealtimeV2(allSecurities, requestFields);
                var targetDataReply = new RealtimeReplyData(targetResponse, allSecurities, requestFields, null);

                targetResponse.Reset();

                allSecurities.Sort(new SpecialFieldComparer(targetDataReply.data,
                    RequestSortOrder == SortOrder.Descending, RequestSortField as QuoteField));

                return allSecurities;
            }
            catch (Exception e)
            {
                Logger.Error("特殊计算字段排序失败" + e, true);
            }

            return new List<Security>();
        }

        /// <summary>
        /// Gets the block's securities as above, maps them with Query and requests the mapped list
        /// sorted by industry with the caller's window and order. Each reply entry is mapped back
        /// with Query, and its first match that is in the block and not yet taken is kept, so one
        /// entry adds at most one security and none appears twice. The total is the block size, not
        /// the reply length; on failure it logs a warning and returns null.
        /// </summary>
        private async Task<SortedCollectionReplyData> RequestZGIndustrySortSecuritesList(SortArgs args, bool isRequestAll = false)
        {
            try
            {
                SortArgs secargs = new SortArgs(0, 0, SortOrder.Descending,
                    QuoteFields.latest,
                    ExcludeOption.Undefined, null, ExcludeBlockIds.Undefined);

                var sortedResponse = await DataCenter.Current.RequestSortedCollectionV2(RequestBlock.id, secargs, tier: "");
                var sortedDataReply = new RealtimeReplyData(sortedResponse);

                var allSecurities = sortedDataReply.data.Keys.ToList();

                var allConvertSecurities =
                    NewUndirectedGraph.Instance.Query(allSecurities);

                // sort_by becomes industry because the request sorts the mapped securities;
                // ZGIndustry only selected this path.
                args.sort_by = Privotec.Core.QuoteFields.industry;

                if (isRequestAll)
                {
                    // Example: a block of 250 securities sets count to 250.
                    args.count = allSecurities.Count;
                }

                var industrySortedResponse =
                    await DataCenter.Current.RequestIndustrySortedSecuritiesV2(allConvertSecurities, args, tier: "");
                var industrySortedReplyData = new SortedCollectionReplyData(industrySortedResponse, args);

                List<Security> replyList = new List<Security>();

                foreach (var security in industrySortedReplyData.securities)
                {
                    var kzzSecurities = NewUndirectedGraph.Instance.Query(security);
                    foreach (var kzz in kzzSecurities)
                    {
                        // Example: if an entry maps to A and B, A is outside the block and B is
                        // already listed, nothing is added for that entry; if B were new, B is
                        // added and the loop stops.
                        if (!allSecurities.Contains(kzz))
                        {
                            continue;
                        }

                        if (replyList.Contains(kzz))
                        {
                            continue;
                        }

                        replyList.Add(kzz);
                        break;
                    }
                }

                SortedCollectionReplyData resultReplyData = new SortedCollectionReplyData(replyList, allSecurities.Count);

                return resultReplyData;
            }
            catch (Exception e)
            {
                Logger.Warning("特殊计算字段排序失败" + e, true);
            }

            return null;
        }
    }

    /// <summary>
    /// Orders securities by one field's value taken from a reply dictionary. A pair compares as
    /// equal when either security or either value is missing, or when x's raw value is not
    /// IComparable. Bad values become Double.MinValue when descending and Double.MaxValue when
    /// ascending, which after the final sign flip puts them last in both orders.
    /// </summary>
    public class SpecialFieldComparer : IComparer<Security>
    {
        private readonly bool _isDescending;
        private readonly QuoteField _sortedField;

        private readonly Dictionary<Security, Dictionary<Field, object>> _data;

        public SpecialFieldComparer(Dictionary<Security, Dictionary<Field, object>> data, bool isDescending,
            QuoteField sortedField)
        {
            _isDescending = isDescending;
            _data = data;
            _sortedField = sortedField;
        }

        public virtual int Compare(Security x, Security y)
        {
            int result = 0;

            if (_data.TryGetValue(x, out var xFieldValue) &&
                _data.TryGetValue(y, out var yFieldValue))
            {
                if (xFieldValue.TryGetValue(_sortedField, out var xValue) &&
                    yFieldValue.TryGetValue(_sortedField, out var yValue) &&
                    xValue is IComparable com)
                {
                    // The IComparable test runs on the raw value, but the converted values are
                    // what get compared.
                    xValue = BadValueConvert(xValue);
                    yValue = BadValueConvert(yValue);

                    if (xValue is string || yValue is string)
                    {
                        // These returns skip the descending flip at the end, so "--" sorts last in
                        // either order.
                        if (xValue.ToString() == "--" && yValue.ToString() == "--") return 0;
                        if (xValue.ToString() == "--") return 1; //no null
                        if (yValue.ToString() == "--") return -1; //no null
                    }

                    if ((xValue as IComparable).CompareTo(yValue) > 0)
                    {
                        result = 1;
                    }
                    else if ((xValue as IComparable).CompareTo(yValue) < 0)
                    {
                        result = -1;
                    }
                    else
                    {
                        result = 0;
                    }
                }
            }

            // Descending negates the ascending result: x greater than y gives 1, returned as -1,
            // so x comes first.
            if (_isDescending)
            {
                return (-result);
            }
            else
            {
                return result;
            }
        }

        /// <summary>
        /// Strings pass through unchanged; a value that IsBad flags becomes the extreme that sorts
        /// last for the current direction; other values are returned as they are.
        /// </summary>
        private object BadValueConvert(object value)
        {
            if (value is string)
            {
                return value.ToString();
            }
            else
            {
                if (value.IsBad() && _isDescending)
                {
                    value = Double.MinValue;
                }
                else if (value.IsBad())
                {
                    value = Double.MaxValue;
                }
            }

            return value;
        }
    }
}
