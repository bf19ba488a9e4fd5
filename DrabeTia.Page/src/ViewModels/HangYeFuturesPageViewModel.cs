/*
 * Fills a futures grid with contracts filtered by industry. InitData creates the selection
 * command, puts the grid into local-securities mode sorted ascending by full code, then starts a
 * one-time load. RequestAllSecurityByMarket gets the industry-to-variety map and the industry
 * names. It then collects contract lists from four exchange markets and two blocks, groups every
 * contract by its code with the digits removed, and passes the industry names to
 * InitHangYeBarHandle. HangYeSelectionChanged goes from industry to varieties to contracts through
 * those two maps and feeds the merged list to the grid.
 */
using Privotec.Core;
using Privotec.Core.Protocols;
using Privotec.Sdk;
using Privotec.SelfStock.Common;
using DrabeTia.Glue;
using DrabeTia.Page.Interfaces;
using DrabeTia.UI.Avalonia.Controls;
using ReactiveUI;
using System;
using System.Collections.Generic;
using System.Reactive;
using System.Text.RegularExpressions;

namespace DrabeTia.Page.ViewModels
{
    public class HangYeFuturesPageViewModel : ViewModelBase
    {
        public SecurityGridViewModel? SecurityGridWidgetViewModel { get; private set; }

        public List<DataField>? DisplayQuoteFields { get; set; }

        private Action<List<string>>? _initHangYeBarHandle;
        /// <summary>
        /// Must be assigned before the load finishes, because it is invoked only once, at the end
        /// of the first load, with the industry names.
        /// </summary>
        public Action<List<string>>? InitHangYeBarHandle
        {
            get => _initHangYeBarHandle;
            set => this.RaiseAndSetIfChanged(ref _initHangYeBarHandle, value);
        }

        /// <summary>
        /// Key is a contract code with every digit removed, and the value is all loaded contracts
        /// that share it. Once it is non-empty, it also stops RequestAllSecurityByMarket from
        /// loading again.
        /// </summary>
        private readonly Dictionary<string, List<Security>> _dicCategoryToListSecurities = new Dictionary<string, List<Security>>();

        private Dictionary<string, List<string>> _mainIndustryVariety = new Dictionary<string, List<string>>();    // key：主力合约行业类型  value：主力合约行业包含的品种列表

        public ReactiveCommand<PrivotecTag, Unit>? HangYeSelectionChangedCommand { get => _hangYeSelectionChangedCommand; set => this.RaiseAndSetIfChanged(ref _hangYeSelectionChangedCommand, value); }

        private ReactiveCommand<PrivotecTag, Unit>? _hangYeSelectionChangedCommand = null;
        public HangYeFuturesPageViewModel()
        {
            SecurityGridWidgetViewModel = new SecurityGridViewModel();
        }

        public void InitData()
        {
            // The command is built here, so it stays null until InitData runs.
            HangYeSelectionChangedCommand = ReactiveCommand.Create<PrivotecTag>(HangYeSelectionChanged);

            SecurityGridWidgetViewModel.InitData(DisplayQuoteFields, Blocks.local_securities, QuoteFields.full_code, GRID_TYPE.HangYeSecurity, SortOrder.Asc);
            RequestAllSecurityByMarket();
        }

        public void HangYeSelectionChanged(PrivotecTag privotecTag)
        {
            // A null tag leaves the grid, its list and its title untouched.
            if (privotecTag == null)
            {
                return;
            }

            var hangYeType = privotecTag.Content.ToString();

            var localSecurityList = SecurityGridWidgetViewModel.FetchSecurityList as ILocalSecurityList;

            List<Security> securitys = new List<Security>();

            // An industry missing from the map, or whose varieties have no loaded contracts,
            // yields an empty list, so the grid is emptied but still retitled. For example, an
            // industry mapped to ["ab", "cd"] with only "ab" grouped shows just the "ab"
            // contracts.
            if (_mainIndustryVariety.TryGetValue(hangYeType, out List<string>? types))
            {
                foreach (var item in types)
                {
                    if (_dicCategoryToListSecurities.TryGetValue(item, out List<Security>? value))
                    {
                        securitys.AddRange(value);
                    }
                }
            }

            if (localSecurityList != null)
            {
                localSecurityList.LocalSecurities = securitys;
            }

            // The refresh comes after LocalSecurities is replaced so the request sees the new
            // list.
            SecurityGridWidgetViewModel.RequestSecurityData();

            SecurityGridWidgetViewModel.CurrentTitle = hangYeType;
        }

        public async void RequestAllSecurityByMarket()
        {
            // Grouped data is kept once loaded, so later calls return at once.
            if (_dicCategoryToListSecurities.Count > 0)
            {
                return;
            }

            // 获取具体的交易品种
            var mainIndustryToVariety = await MainContractClass.Getinstance().GetMainIndustryToVarietyAsync();
            var mainkindInfo = MainContractClass.Getinstance().GetMainIndustryInfo();
            _mainIndustryVariety = mainIndustryToVariety;



            // 获取上海期货数据
            DataResponseV2 marketShangHai = await DataCenter.Current.RequestMarketSecurityListV2(Markets.ShangHaiFutures, 0, 0, QuoteFields.full_code, SortOrder.Asc).ConfigureAwait(false);
            MarketListReplyData mldShanghai = new MarketListReplyData(marketShangHai);

            // 获取大连期货数据
            DataResponseV2 marketDaLian = await DataCenter.Current.RequestMarketSecurityListV2(Markets.DaLianFutures, 0, 0, QuoteFields.full_code, SortOrder.Asc).ConfigureAwait(false);
            MarketListReplyData mldDaLian = new MarketListReplyData(marketDaLian);

            // 获取郑州期货
            DataResponseV2 marketZhengZhou = await DataCenter.Current.RequestMarketSecurityListV2(Markets.ZhengZhouFutures, 0, 0, QuoteFields.full_code, SortOrder.Asc).ConfigureAwait(false);
            MarketListReplyData mldZhengZhou = new MarketListReplyData(marketZhengZhou);

            // 获取广州期货
            DataResponseV2 marketGuangZhou = await DataCenter.Current.RequestMarketSecurityListV2(Markets.GuangZhouFutures, 0, 0, QuoteFields.full_code, SortOrder.Asc).ConfigureAwait(false);
            MarketListReplyData mldGuangZhou = new MarketListReplyData(marketGuangZhou);


            // 获取中金期货
            SortArgs args = new SortArgs(0, 0, SortOrder.Asc, QuoteFields.full_code);
            DataResponseV2 rspV2 = await DataCenter.Current.RequestSortedCollectionV2(Blocks.index_futures.id, args);
            SortedCollectionReplyData replyData = new SortedCollectionReplyData(rspV2, args);

            //获取国债期货
            SortArgs argsGuozhai = new SortArgs(0, 0, SortOrder.Asc, QuoteFields.full_code);
            DataResponseV2 rspV2GuoZhai = await DataCenter.Current.RequestSortedCollectionV2(Blocks.country_futures.id, argsGuozhai);
            SortedCollectionReplyData reply_guozhai = new SortedCollectionReplyData(rspV2GuoZhai, argsGuozhai);


            // This order sets the order of contracts inside each group: block contracts come
            // before exchange contracts.
            List<List<Security>> allReplies = new List<List<Security>>
            {
                replyData.securities,
                reply_guozhai.securities,
                mldShanghai.securities,
                mldDaLian.securities,
                mldZhengZhou.securities,
                mldGuangZhou.securities
            };

            List<Security> hySecurities = new List<Security>();
            foreach (var reply in allReplies)
            {
                // A source whose securities list is null is skipped rather than breaking the
                // merge.
                if (reply != null)
                {
                    hySecurities.AddRange(reply);
                }
            }

            _dicCategoryToListSecurities.Clear();

            foreach (var item in hySecurities)
            {
                // Removes all digits, so a code such as "ab2405" becomes the variety key "ab", and
                // codes that differ only in their digits land in the same group.
                string tempstr = Regex.Replace(item.Code.ToString()!, "[0-9]", "");
                if (_dicCategoryToListSecurities.TryGetValue(tempstr, out List<Security>? e))
                {
                    e.Add(item);
                }
                else
                {
                    _dicCategoryToListSecurities[tempstr] = new List<Security>() { item };
                }
            }

            // Passes the names fetched before the network requests, so the view builds its
            // industry bar only after all groups exist; on the UI thread, which the awaits above left.
            Avalonia.Threading.Dispatcher.UIThread.Post(() => InitHangYeBarHandle?.Invoke(mainkindInfo));
        }
    }
}
