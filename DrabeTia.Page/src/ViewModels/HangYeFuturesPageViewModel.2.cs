/*
 * Builds an industry view of domestic futures. Contracts from the Shanghai, Dalian and Zhengzhou
 * markets and from the index and treasury futures collections are gathered once. Each is wrapped
 * as a KindSecurity classified against the main-contract info cache and kept in a sorted cache.
 * The major industry list then goes to the view through InitHangYeBarHandle. Selecting an industry
 * tag filters the cache by BigKind and pushes the result into the grid's local security list.
 * InitData creates the command, sets up the grid and starts the load.
 */
using Privotec.Core;
using Privotec.Core.Protocols;
using DrabeTia.Glue;
using DrabeTia.Page.Interfaces;
using ReactiveUI;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using Privotec.Sdk;

namespace DrabeTia.Page.ViewModels
{
    public class HangYeFuturesPageViewModel : ViewModelBase
    {
        public SecurityGridViewModel SecurityGridWidgetViewModel { get; private set; }
        public List<DataField> DisplayQuoteFields { get; set; }

        /// <summary>
        /// Receives the main industry info when a load completes. It must be assigned before the
        /// load ends, or the industry bar is never filled.
        /// </summary>
        private Action<Dictionary<string, Security>> _initHangYeBarHandle;
        public Action<Dictionary<string, Security>> InitHangYeBarHandle
        {
            get { return _initHangYeBarHandle; }
            set { this.RaiseAndSetIfChanged(ref _initHangYeBarHandle, value); }
        }

        private ReactiveCommand<DrabeTia.UI.Avalonia.Controls.PrivotecTag, Unit> _hangYeSelectionChangedCommand = null;
        public ReactiveCommand<DrabeTia.UI.Avalonia.Controls.PrivotecTag, Unit> HangYeSelectionChangedCommand
        {
            get { return _hangYeSelectionChangedCommand; }
            set { this.RaiseAndSetIfChanged(ref _hangYeSelectionChangedCommand, value); }
        }

        /// <summary>
        /// Sorted after each fill, so every filtered list keeps this order.
        /// </summary>
        readonly private List<KindSecurity> _hangYeSecuritiesCache = new List<KindSecurity>();


        public HangYeFuturesPageViewModel()
        {
            SecurityGridWidgetViewModel = new SecurityGridViewModel();
        }

        public void InitData()
        {
            HangYeSelectionChangedCommand = ReactiveCommand.Create<DrabeTia.UI.Avalonia.Controls.PrivotecTag>(HangYeSelectionChanged);
            SecurityGridWidgetViewModel.InitData(DisplayQuoteFields, Blocks.local_securities, QuoteFields.full_code, GRID_TYPE.Board_Sector);
                      
            //请求数据
            RequestAllSecurityByMarket();
        }

        /// <summary>
        /// 行业选中发生改变
        /// </summary>
        /// <param name="privotecTag"></param>
        public void HangYeSelectionChanged(DrabeTia.UI.Avalonia.Controls.PrivotecTag privotecTag)
        {
            // Only a tag whose Tag holds a boxed int is acted on; anything else leaves the grid
            // untouched.
            if (privotecTag != null && privotecTag.Tag is int)
            {
                int hangYeIndex = (int)privotecTag.Tag;

                ILocalSecurityList localSecurityList = SecurityGridWidgetViewModel.FetchSecurityList as ILocalSecurityList;
                // Example: index 2 keeps every cached contract whose BigKind equals 2, in cache
                // order.
                List<Security> lstSecurities = this._hangYeSecuritiesCache.Where(item => item.BigKind.Equals(hangYeIndex)).Select(item => item.CurSecurity).ToList();

                if (localSecurityList != null)
                {
                    localSecurityList.LocalSecurities = lstSecurities;
                }
                SecurityGridWidgetViewModel.RequestSecurityData(null, true);

                //品种看板更改标题
                SecurityGridWidgetViewModel.CurrentTitle = privotecTag.Content.ToString();
            }
        }

        /// <summary>
        /// 拉取品种合约数据
        /// </summary>
        public async void RequestAllSecurityByMarket()
        {
            // Loads only while the cache is empty, so calls made after a successful load return at
            // once.
            if (this._hangYeSecuritiesCache.Count == 0)
            {
                //通过网络接口拿取
                //获取各市场的股票行业信息
                ////01主力合约
                var MainContractSecutiry = await MainContractClass.Getinstance().GetLastestMainContractSecutiry();
                //02各行业，各品种，各主力合约
                var maincontractInfoCache = MainContractClass.Getinstance().GetMaincontractInfoCache();
                //获取大类行业的主力合约列表
                var mainkindInfo = MainContractClass.Getinstance().GetMainIndustryInfo();
                //上海
                DataResponseV2 market_shanghai = await DataCenter.Current.RequestMarketSecurityListV2(Markets.ShangHaiFutures, 0, 0, QuoteFields.unusual_type);
                // The same Shanghai response is read twice with different exchange ids, which
                // splits it into the shang_futures and ShanghaiEngery contract sets.
                MarketListReplyData reply = new MarketListReplyData(market_shanghai, Blocks.shang_futures.GetExchangeIdByBlock());
                MarketListReplyData replyShanghaiEngery = new MarketListReplyData(market_shanghai, Blocks.ShanghaiEngery.GetExchangeIdByBlock());
                //大连
                DataResponseV2 market_dalian = await DataCenter.Current.RequestMarketSecurityListV2(Markets.DaLianFutures, 0, 0, QuoteFields.security_name);
                MarketListReplyData reply_dalian = new MarketListReplyData(market_dalian);
                //郑州
                DataResponseV2 market_zhengzhou = await DataCenter.Current.RequestMarketSecurityListV2(Markets.ZhengZhouFutures, 0, 0, QuoteFields.security_name);
                MarketListReplyData reply_zhengzhou = new MarketListReplyData(market_zhengzhou);
                ////股指期货
                SortArgs args = new SortArgs();
                // Index futures and treasury futures are fetched as sorted collections by block id
                // with default SortArgs, not as market lists.
                DataResponseV2 rsp_v2 = await DataCenter.Current.RequestSortedCollectionV2(Blocks.index_futures.id, args);
                SortedCollectionReplyData reply_indexfuture = new SortedCollectionReplyData(rsp_v2, args);
                ////国债期货
                SortArgs args_guozhai = new SortArgs();
                DataResponseV2 rsp_v2_guozhai = await DataCenter.Current.RequestSortedCollectionV2(Blocks.country_futures.id, args_guozhai);
                SortedCollectionReplyData reply_guozhai = new SortedCollectionReplyData(rsp_v2_guozhai, args_guozhai);

                // A reply whose securities list is null is skipped. The concatenation order is
                // index, treasury, Shanghai, Dalian, Zhengzhou, then Shanghai energy.
                var hySecurities = new List<Security>();
                //国债，股指，上海,上海能源，郑州，大连
                if (null != reply_indexfuture.securities)
                    hySecurities.AddRange(reply_indexfuture.securities);
                if (null != reply_guozhai.securities)
                    hySecurities.AddRange(reply_guozhai.securities);
                if (null != reply.securities)
                    hySecurities.AddRange(reply.securities);
                if (null != reply_dalian.securities)
                    hySecurities.AddRange(reply_dalian.securities);
                if (null != reply_zhengzhou.securities)
                    hySecurities.AddRange(reply_zhengzhou.securities);
                if (null != replyShanghaiEngery.securities)
                    hySecurities.AddRange(replyShanghaiEngery.securities);

                this._hangYeSecuritiesCache.Clear();
                foreach (Security item in hySecurities)
                {
                    // With no main-contract info the method returns after the cache has been
                    // cleared. The cache then stays empty, the handler is not called, and the next
                    // call loads again.
                    if (maincontractInfoCache == null)
                        return;
                    KindSecurity kind = new KindSecurity(item, maincontractInfoCache);
                    // Contracts whose SmallKind is negative are left out of the cache.
                    if (kind.SmallKind >= 0)
                    {
                        this._hangYeSecuritiesCache.Add(kind);
                    }
                }
                // Sorts by KindSecurity's own ordering, which every later filter preserves.
                this._hangYeSecuritiesCache.Sort();
               

                // Called once per completed load, with the major industry list fetched at the
                // start.
                InitHangYeBarHandle?.Invoke(mainkindInfo);
            }
        }

       

      
    }
}
