/*
 * Coordinates the order-book panel's sub-panel view models. Setting Security sends the new
 * security to every sub-panel, runs an overridable hook and rebuilds the amount-display state from
 * the market's first context menu. The tab choice is stored per market in
 * QuoteDetailHandicapStatus: SelectedIndex writes the chosen tab name into it and reports it
 * through PrivotecCbas, while RefreshQuoteDetailCommand reads it back for a new security to set tab
 * visibility and the starting tab. _tabMap ties tab indexes to the names used in that
 * configuration. StartRefreshData and StopRefreshData switch the sub-panels' data refresh on and
 * off together.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reactive.Linq;
using Avalonia;
using Avalonia.Collections;
using Avalonia.Data;
using DrabeTia.Glue;
using ReactiveUI;
using Privotec.Cbas;
using Privotec.Core;
using Privotec.Core.Protocols;
using Avalonia.Threading;

namespace DrabeTia.Page.ViewModels {   //盘口

    public class HandicapViewModel : ViewModelBase {
        /// <summary>
        /// Passed to SecurityInfo and StockGene at construction and not read anywhere else here.
        /// </summary>
        private readonly QuoteViewModel _quote;
        /// <summary>
        /// Menu whose first item currently has HandicapViewModel_PropertyChanged attached; it is
        /// kept so UpdateMenuConfig can detach that handler before it switches to another market's
        /// menu.
        /// </summary>
        private Menu? _askMenu;
        private Security security;
        private bool _isMainFundVisible;
        private bool _isFinanceVisible;
        private bool _isStackGeneVisible;
        /// <summary>
        /// Per-market tab settings: DicMarktMap maps a market name to a key, the indexer yields
        /// that key's parameter set, and AvailableTabs and SelectedTab serve as the global
        /// defaults.
        /// </summary>
        private HandicapStatusConfig _quoteDetailHandicapStatus;
        private int _selectedIndex;
        /// <summary>
        /// Created on the first read of RefreshQuoteDetailCommand rather than in the constructor.
        /// </summary>
        private readonly Lazy<ReactiveCommand<AvaloniaPropertyChangedEventArgs, System.Reactive.Unit>> _refreshQuoteDetailCommand;
        public MenuConfig MenuConfig { get; set; }
        public SecurityInfoViewModel SecurityInfo { get; private set;}
        
        public TradeHistoryViewModel TradeHistory { get; private set; }

        public BidAskViewModel BidAsk { get; set; }

        public OneBidAskViewModel OneBidAsk { get; set; }

        public MainFundViewModel MainFund { get; private set; }

        public FinancePanelViewModel FinancePanel { get; private set; }

        public WatchBoardViewModel WatchBoard { get; set; }

        public ConstituentViewModel ConstituentStock { get; private set; }

        public MarketChangeViewModel MarketChange { get; private set; }

        public MarketTurnoverViewModel Turnover { get; private set; }
        
        public StockGeneViewModel StockGene { get; set; }


        public HongKongPromptViewModel hongKong { get; set; }

        public FuturesTradeHistoryWidgetViewModule FuturesTradeHistoryWidgetViewModule { get; private set; }
        
        public Security Security {
            get => security;
            set {
                // An equal security returns before anything is raised or passed on, so
                // re-selecting the same security does not reset the sub-panels or rebuild the menu
                // state.
                if(value.Equals(security)) {
                    return; 
                }
                // The field is stored first because UpdateMenuConfig below reads Security to
                // choose the market's menu.
                this.RaiseAndSetIfChanged(ref security, value);
                SecurityInfo.Security = value;
                TradeHistory.Security = value;
                BidAsk.Security = value;
                OneBidAsk.Security = value;
                MainFund.Security = value;
                FinancePanel.Security = value;
                WatchBoard.Security = value;
                ConstituentStock.Security = value;
                MarketChange.Security = value;
                Turnover.Security = value;
                StockGene.Security = value;
                FuturesTradeHistoryWidgetViewModule.Security = value;
                
                // Runs after every sub-panel has the new security and before the menu state is
                // rebuilt.
                OnSecurityChanged(value);
                UpdateMenuConfig();
            }
        }

        public bool IsMainFundVisible {
            get => _isMainFundVisible;
            set=>this.RaiseAndSetIfChanged(ref _isMainFundVisible, value);
        }
        public bool IsFinanceTabVisible {
            get => _isFinanceVisible;
            set=>this.RaiseAndSetIfChanged(ref _isFinanceVisible, value);
        }
        public bool IsStackGeneVisible {
            get => _isStackGeneVisible;
            set=>this.RaiseAndSetIfChanged(ref _isStackGeneVisible, value);
        }

        public HandicapStatusConfig QuoteDetailHandicapStatus {
            get => _quoteDetailHandicapStatus;
            set=>this.RaiseAndSetIfChanged(ref _quoteDetailHandicapStatus, value);
        }

        public int SelectedIndex {
            get => _selectedIndex;
            set { 
                this.RaiseAndSetIfChanged(ref _selectedIndex, value);
                // Until a security exists, only the index is stored; after that, each change saves
                // the tab name for the current market and sends it as a mouse action.
                if(Security != null) {
                    var detailStatusString = GetDetailBoardStatus(value);
                    TrySetHandicapStatus(detailStatusString);
                    PrivotecCbas.Current.SendAction(CbasKeyInput.NoneKey, new CbasMouseInput() { Left_value = CbasUserInput.Down }, "盘口", detailStatusString);
                }
            }
        }

        public ReactiveCommand<AvaloniaPropertyChangedEventArgs,
            System.Reactive.Unit> RefreshQuoteDetailCommand => _refreshQuoteDetailCommand.Value;

        /// <summary>
        /// Maps tab index to tab name. The names are the values stored as SelectedTab, are looked
        /// up by GetDetailBoardStatus and ApplyHandicapStatus, and are searched for inside the
        /// AvailableTabs string.
        /// </summary>
        private readonly List<(int, string)> _tabMap = new List< (int, string)>() {
            (0, "盘口"),
            (1, "资金"),
            (2, "财务"),
            (3, "股性")
        };

        public HandicapViewModel(QuoteViewModel quote) {
            _quote = quote;
            SecurityInfo = new SecurityInfoViewModel(_quote);
            TradeHistory = new TradeHistoryViewModel();
            BidAsk = new BidAskViewModel();
            OneBidAsk = new OneBidAskViewModel();
            MainFund = new MainFundViewModel();
            FinancePanel = new FinancePanelViewModel();
            WatchBoard = new WatchBoardViewModel();
            ConstituentStock = new ConstituentViewModel();
            MarketChange = new MarketChangeViewModel();
            Turnover = new MarketTurnoverViewModel();
            StockGene = new StockGeneViewModel(_quote);
            FuturesTradeHistoryWidgetViewModule = new FuturesTradeHistoryWidgetViewModule();
            hongKong = new HongKongPromptViewModel();
            // The registered status function reads SelectedIndex only when it is called, so
            // registering it before the rest of setup is harmless.
            AddCbasStatus();
            _refreshQuoteDetailCommand =
                new Lazy<ReactiveCommand<AvaloniaPropertyChangedEventArgs, System.Reactive.Unit>>
                    (()=>ReactiveCommand.Create<AvaloniaPropertyChangedEventArgs>
                        (arg =>RefreshQUoteDetail(arg)));
        }

        public void StartRefreshData() {
            // In ReactiveUI, Execute returns a cold observable, so each command runs only once
            // Subscribe is called; ConstituentStock exposes plain methods instead.
            SecurityInfo.StartRefreshDataCommand.Execute().Subscribe();
            TradeHistory.StartRefreshDataCommand.Execute().Subscribe();
            BidAsk.StartRefreshDataCommand.Execute().Subscribe();
            MainFund.StartRefreshDataCommand.Execute().Subscribe();
            FinancePanel.StartRefreshDataCommand.Execute().Subscribe();
            WatchBoard.StartRefreshDataCommand.Execute().Subscribe();
            ConstituentStock.StartRefreshData();
            MarketChange.StartRefreshDataCommand.Execute().Subscribe();
            Turnover.StartRefreshDataCommand.Execute(null).Subscribe();
            StockGene.StartRefreshDataCommand.Execute().Subscribe(); 
        }

        public void StopRefreshData() {
            SecurityInfo.StopRefreshDataCommand.Execute().Subscribe();
            TradeHistory.StopRefreshDataCommand.Execute().Subscribe();
            BidAsk.StopRefreshDataCommand.Execute().Subscribe();
            MainFund.StopRefreshDataCommand.Execute().Subscribe();
            FinancePanel.StopRefreshDataCommand.Execute().Subscribe();
            WatchBoard.StopRefreshDataCommand.Execute().Subscribe();
            ConstituentStock.StopRefreshData();
            MarketChange.StopRefreshDataCommand.Execute().Subscribe();
            Turnover.StopRefreshDataCommand.Execute().Subscribe();
            StockGene.StopRefreshDataCommand.Execute().Subscribe(); 
        }

        /// <summary>
        /// 根据Quote的设定刷新相继数据
        /// </summary>
        /// <param name="arg"></param>
        private void RefreshQUoteDetail(AvaloniaPropertyChangedEventArgs arg) {
            // Without a loaded configuration or event arguments, nothing changes and the
            // visibility flags and tab stay as they were.
            if (QuoteDetailHandicapStatus == null || arg == null) return;
            try {
                // Takes the security from the event's new value rather than from the Security
                // property; a value that is not a Security throws and ends in the catch below.
                var security = (Security)arg.NewValue;
                string supportedTabs = "";
                // A market listed in DicMarktMap uses its own AvailableTabs parameter when its set
                // has one; any other market uses the global default string.
                if (QuoteDetailHandicapStatus.DicMarktMap.ContainsKey(security.Market.ToString())) {
                    var handicapStatusKey = QuoteDetailHandicapStatus.DicMarktMap[security.Market.ToString()];
                    supportedTabs = QuoteDetailHandicapStatus.ContainsKey(handicapStatusKey) &&
                                    QuoteDetailHandicapStatus[handicapStatusKey].ContainsKey("AvailableTabs")
                        ? QuoteDetailHandicapStatus[handicapStatusKey]["AvailableTabs"].Value as string
                        : QuoteDetailHandicapStatus.AvailableTabs;
                } else {
                    supportedTabs = QuoteDetailHandicapStatus.AvailableTabs;
                }
                // Visibility is a substring test on the tab names: for example, AvailableTabs
                // "盘口,资金,股性" shows MainFund and StackGene and hides Finance. The 盘口 tab has no
                // flag.
                IsMainFundVisible = supportedTabs.Contains(_tabMap[1].Item2);
                IsFinanceTabVisible = supportedTabs.Contains(_tabMap[2].Item2);
                IsStackGeneVisible = supportedTabs.Contains(_tabMap[3].Item2);
                // Runs after visibility is set and picks the starting tab, which the SelectedIndex
                // setter then writes back and reports.
                ApplyHandicapStatus(security);
            }
            catch (Exception e) {
                // Any exception is logged and swallowed; flags assigned before it keep their new
                // values.
                Logger.Error(e.Message + " " + e.StackTrace, true);
            }
        }

        /// <summary>
        /// Replaces the instance without change notification; later Security changes and amount
        /// updates go to the new instance.
        /// </summary>
        public void SetBidAskModel(BidAskViewModel bidAsk) {
            BidAsk = bidAsk;
        }

        public void SetWatchBoardViewModel(WatchBoardViewModel watchBoard) {
            WatchBoard = watchBoard;
        }

        /// <summary>
        /// 根据选中标的更新上下文菜单配置
        /// </summary>
        private void UpdateMenuConfig() {
            // 取消原有的菜单监听
            if (_askMenu != null && _askMenu.MenuItems.Count > 0) {
                // Detaching first stops a previous market's menu from still driving the amount
                // display after the switch.
                _askMenu.MenuItems[0].PropertyChanged -= HandicapViewModel_PropertyChanged;
            }

            // A freshly constructed set, which is what the panels receive when no menu applies.
            HandiCapAmountSet amountSet = new HandiCapAmountSet();
            if (Security != null && MenuConfig != null) {
                var marketConfig = MenuConfig.GetMarketConfig(Security.Market.ToString());
                
                if (marketConfig != null) {
                    // Only the market's first menu, and its first item, act as the amount-display
                    // toggle.
                    _askMenu = marketConfig.Menus[0];
                    if (_askMenu != null && _askMenu.MenuItems.Count > 0) {
                        var menuItem = _askMenu.MenuItems[0];
                        amountSet.SupportChangeAmount = true;
                        // The amount display starts out matching the item's current checked state.
                        amountSet.IsDisplayAmount = menuItem.IsSelected;
                        _askMenu.MenuItems[0].PropertyChanged += HandicapViewModel_PropertyChanged;

                        // BidAsk and TradeHistory receive the same instance, so both panels show
                        // the same setting.
                        BidAsk.AmountSet = amountSet;
                        BidAsk.Menu = _askMenu;
                        TradeHistory.AmountSet = amountSet;

                        if (amountSet.IsDisplayAmount) {
                            PrivotecCbas.Current.SendShow( "盘口", "买卖盘金额显示" );
                        }
                        // Returning here skips the fallback below, which would clear the BidAsk
                        // menu.
                        return;
                    }
                }
            }
            // Reached when there is no security, no menu configuration, no configuration for the
            // market, or an empty first menu.
            BidAsk.Menu = null;
            BidAsk.AmountSet = amountSet;
            TradeHistory.AmountSet = amountSet;
        }

        /// <summary>
        /// 处理属性变化
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void HandicapViewModel_PropertyChanged(object? sender, PropertyChangedEventArgs e) {
            var menu = sender as MenuItemData;

            // Only IsSelected changes matter; other property changes on the item are ignored.
            if (e.PropertyName.Equals(nameof(MenuItemData.IsSelected))) {
                // A new set replaces the old one each time instead of being mutated;
                // IsDisplayAmount keeps its default unless the item is checked.
                var amountSet = new HandiCapAmountSet() {
                    SupportChangeAmount = true
                };
                
                if(menu.IsSelected) {
                    amountSet.IsDisplayAmount = true;
                    // The show event is sent only when amounts are switched on, the same as in
                    // UpdateMenuConfig.
                    PrivotecCbas.Current.SendShow("盘口", "买卖盘金额显示");
                }
                
                BidAsk.AmountSet = amountSet;
                TradeHistory.AmountSet = amountSet;
            }
        }

        private void AddCbasStatus() {
            // The function reports the current tab name under the 盘口 status each time it is
            // called. Every new instance adds another entry to the shared CbasData rules list.
            GlobalStatus cbasConfig = new GlobalStatus {
                Func = () => GetDetailBoardStatus(SelectedIndex),
                StatusNameList = new List<string>() { "盘口" }
            };
          
            CbasData.StatusFuncRules.Add(cbasConfig);
        }

        private string GetDetailBoardStatus(int index) {
            // List.Find returns the default tuple (0, null) when nothing matches, so the null name
            // falls back to the first tab: index 2 gives 财务, and index 7 gives 盘口.
            return _tabMap.Find(t => t.Item1 == index).Item2 ?? _tabMap[0].Item2;
        }

        /// <summary>
        /// 如果新的配置满足TrySet要求，更新内存配置：QuoteDetailHandicapStatus
        /// </summary>
        /// <param name="selected"></param>
        private void TrySetHandicapStatus(string selected) {
            // Needs both Security and QuoteDetailHandicapStatus to be set; markets absent from
            // DicMarktMap never store a tab choice.
            string market = Security.Market.ToString();
            if (!QuoteDetailHandicapStatus.DicMarktMap.ContainsKey(market)) return;
            string handicapStatusKey = QuoteDetailHandicapStatus.DicMarktMap[market];
            if (QuoteDetailHandicapStatus.ContainsKey(handicapStatusKey)) {
                var handicapStatus = QuoteDetailHandicapStatus[handicapStatusKey];
                // An existing SelectedTab entry is always overwritten, even with the default
                // value.
                if (handicapStatus.ContainsKey("SelectedTab")) {
                    handicapStatus["SelectedTab"].Value = selected;
                }
                else if(selected != QuoteDetailHandicapStatus.SelectedTab){
                    handicapStatus.Add("SelectedTab",new ParameterInfo() {Name = "SelectedTab", Value = selected, ValueType = "string"});
                }
            }
            else {
                // A mapped key with no parameter set gets a new set holding only SelectedTab, even
                // when that tab equals the default.
                var handicapStatus = new HandicapStatus();
                handicapStatus.Add("SelectedTab",new ParameterInfo() {Name = "SelectedTab", Value = selected, ValueType = "string"});
                QuoteDetailHandicapStatus.Add(handicapStatusKey, handicapStatus);
            }
        }
        
        /// <summary>
        ///  应用市场级别的跳转配置到SelectedIndex
        /// </summary>
        /// <param name="security"></param>
        private void ApplyHandicapStatus(Security security) {
            string market = security.Market.ToString();
            if (QuoteDetailHandicapStatus.DicMarktMap.ContainsKey(market)) {
                
                string handicapStatusKey = QuoteDetailHandicapStatus.DicMarktMap[market];
                if (QuoteDetailHandicapStatus.ContainsKey(handicapStatusKey)) {
                    var config = QuoteDetailHandicapStatus[handicapStatusKey];
                    // A stored tab equal to the global SelectedTab counts as no override.
                    if (config.ContainsKey("SelectedTab") &&
                        config["SelectedTab"].Value.ToString() !=
                        QuoteDetailHandicapStatus.SelectedTab) {
                        // Assigns through the SelectedIndex setter, which saves the tab back and
                        // sends the action. A name not found in _tabMap yields index 0.
                        SelectedIndex = _tabMap.Find(t => t.Item2.Equals(config["SelectedTab"].Value.ToString())).Item1;
                        return;
                    }
                }
            }
            // Every other case starts on the first tab, and the setter still saves and reports
            // that tab.
            SelectedIndex = 0;
        }

        /// <summary>
        /// Overridable hook with no default behaviour; it receives the security that was just
        /// assigned.
        /// </summary>
        protected virtual void OnSecurityChanged(Security security) {
        }
    }
}
