/*
 * Coordinates a quote-detail panel made of child view models: a new Security is pushed into each
 * child, and their data refresh is started or stopped together. Which tabs are visible and which
 * tab is selected comes from a per-market HandicapStatusConfig. RefreshQuoteDetailCommand reads
 * the available tabs for the incoming security's market and restores its stored tab. Changing
 * SelectedIndex writes the chosen tab back into that config and reports it through PrivotecCbas.
 * The first item of the market's first menu toggles amount display in BidAsk and TradeHistory
 * through a PropertyChanged subscription that moves to the new menu on each security change.
 */
using Privotec.Cbas;
using Privotec.Core;
using Privotec.Core.Protocols;
using DrabeTia.Glue;
using DrabeTia.Util;
using DrabeTia.Widgets;
using ReactiveUI;
using System;
using System.Diagnostics;
using System.Linq;

namespace DrabeTia.Page.ViewModels {
    public class HandicapViewModel : ViewModelBase {
        private readonly QuoteViewModel _quote;
        /// <summary>
        /// First menu of the current market's config, kept so the handler on its first item can be
        /// detached before a different menu is picked.
        /// </summary>
        private Menu _askMenu;
        public MenuConfig MenuConfig { get; set; }
        public SecurityInfoViewModel SecurityInfo { get; private set; }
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

        private Security security;

        public Security Security {
            get => security;
            // A security equal to the current one is ignored. Otherwise every child is updated
            // before OnSecurityChanged and UpdateMenuConfig run, and UpdateMenuConfig reads the
            // new Security.
            set {
                if (value.Equals(security)) {
                    return;
                }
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
                OnSecurityChanged(value);
                UpdateMenuConfig();
            }
        }

        bool _isMainFundVisible;

        public bool IsMainFundVisible {
            get => _isMainFundVisible;
            set {
                this.RaiseAndSetIfChanged(ref _isMainFundVisible, value);
            }
        }
        bool _isFinanceVisible;

        public bool IsFinanceTabVisible {
            get => _isFinanceVisible;
            set {
                this.RaiseAndSetIfChanged(ref _isFinanceVisible, value);
            }
        }

        bool _isStackGeneVisible;
        public bool IsStackGeneVisible {
            get => _isStackGeneVisible;
            set {
                this.RaiseAndSetIfChanged(ref _isStackGeneVisible, value);
            }
        }

        HandicapStatusConfig _quoteDetailHandicapStatus;
        public HandicapStatusConfig QuoteDetailHandicapStatus {
            get => _quoteDetailHandicapStatus;
            set {
                this.RaiseAndSetIfChanged(ref _quoteDetailHandicapStatus, value);
            }
        }

        int _selectedIndex;
        public int SelectedIndex {
            get => _selectedIndex;
            // Maps the index to a tab name, stores it in the market's config and sends a click
            // action carrying that name. For example, setting 2 stores and sends "财务".
            set {
                this.RaiseAndSetIfChanged(ref _selectedIndex, value);
                // The config write needs Security.Market, so nothing is stored or sent until a
                // security is set.
                if (Security != null) {
                    var selected = GetDetailBoardStatus(value);
                    TrySetHandicapStatus(selected);
                    PrivotecCbas.Current.SendAction(CbasKeyInput.NoneKey, new CbasMouseInput { Left_value = CbasUserInput.Click }, "盘口", selected);
                }
            }
        }

        /// <summary>
        /// Index-to-name table shared by SelectedIndex, GetDetailBoardStatus, the visibility checks
        /// (entries 1 to 3) and the reverse lookup in ApplyHandicapStatus.
        /// </summary>
        private readonly System.Collections.Generic.List<(int, string)> _tabMap = new System.Collections.Generic.List<(int, string)>(){
                (0,"盘口"),
                (1,"资金"),
                (2,"财务"),
                (3,"股性")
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
            hongKong = new HongKongPromptViewModel();
            // Each new instance adds its own status rule to the shared CbasData list.
            AddCbasStatus();
            // The command is built on the first read of RefreshQuoteDetailCommand rather than in
            // the constructor.
            _refreshQuoteDetailCommand = new Lazy<ReactiveUI.ReactiveCommand<Avalonia.AvaloniaPropertyChangedEventArgs, System.Reactive.Unit>>(
                () => ReactiveUI.ReactiveCommand.Create<Avalonia.AvaloniaPropertyChangedEventArgs>(arg => RefreshQUoteDetail(arg)));
        }

        public void StartRefreshData() {
            // Each command's Execute result is subscribed because a ReactiveCommand does not run
            // until its observable is subscribed. ConstituentStock exposes plain methods instead.
            SecurityInfo.StartRefreshDataCommand.Execute().Subscribe();
            TradeHistory.StartRefreshDataCommand.Execute().Subscribe();
            BidAsk.StartRefreshDataCommand.Execute().Subscribe();
            MainFund.StartRefreshDataCommand.Execute().Subscribe();
            FinancePanel.StartRefreshDataCommand.Execute().Subscribe();
            WatchBoard.StartRefreshDataCommand.Execute().Subscribe();
            ConstituentStock.StartRefreshData();
            MarketChange.StartRefreshDataCommand.Execute().Subscribe();
            Turnover.StartRefreshDataCommand.Execute().Subscribe();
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
        readonly Lazy<ReactiveUI.ReactiveCommand< Avalonia.AvaloniaPropertyChangedEventArgs,System.Reactive.Unit>> _refreshQuoteDetailCommand;
        public ReactiveUI.ReactiveCommand< Avalonia.AvaloniaPropertyChangedEventArgs,System.Reactive.Unit> RefreshQuoteDetailCommand => _refreshQuoteDetailCommand.Value;

        /// <summary>
        /// Expects the event's NewValue to be a Security. A failed cast or a failed config lookup
        /// is caught and logged, and the visibility flags stay as they were.
        /// </summary>
        void RefreshQUoteDetail(Avalonia.AvaloniaPropertyChangedEventArgs arg) {
            if (QuoteDetailHandicapStatus == null) {
                return;
            }

            try {
               Security target = (Security)arg.NewValue;
                string tabsData = "";
                // A market listed in DicMarktMap uses its own entry's "AvailableTabs". Any other
                // market falls back to the config-wide AvailableTabs.
                if (QuoteDetailHandicapStatus.DicMarktMap.ContainsKey(target.Market.ToString())) {
                    var key = QuoteDetailHandicapStatus.DicMarktMap[target.Market.ToString()];
                    tabsData = (QuoteDetailHandicapStatus[key]["AvailableTabs"].Value as string) ;
                } else {
                    tabsData = QuoteDetailHandicapStatus.AvailableTabs;
                }
                // Visibility is a substring test on the tab names. For example, tabsData "盘口,资金"
                // shows the main-fund tab and hides the finance and gene tabs.
                IsMainFundVisible = tabsData.Contains(_tabMap[1].Item2);
                IsFinanceTabVisible = tabsData.Contains(_tabMap[2].Item2);
                IsStackGeneVisible = tabsData.Contains(_tabMap[3].Item2);

                // Runs after the visibility flags are set, so the restored selection is applied
                // once the tab set is settled.
                ApplyHandicapStatus(target);
            }
            catch (Exception ex) {

                Logger.Error(ex.Message + " " + ex.StackTrace, true);
            }
        }

        /// <summary>
        /// Replaces the child only. The current Security is not pushed into the new instance.
        /// </summary>
        public void SetBidAskModel(BidAskViewModel bidAsk) {
            BidAsk = bidAsk;
        }
        public void SetWatchBoardViewModel(WatchBoardViewModel watchBoard) {
            WatchBoard = watchBoard;
        }

        void UpdateMenuConfig() {
            // Detaching first keeps repeated security changes from stacking handlers on the same
            // menu item.
            if (_askMenu != null && _askMenu.MenuItems.Count > 0) {
                _askMenu.MenuItems[0].PropertyChanged -= HandicapViewModel_PropertyChanged;
            }
            var amount = new HandiCapAmountSet();
            if (Security != null) {
                // A null MenuConfig or a market without a config falls through to the no-menu
                // defaults at the end.
                var marketConfig = MenuConfig?.GetMarketConfig(Security.Market.ToString());
                if (marketConfig != null) {
                    // Only the first menu, and only its first item, drives amount display.
                    _askMenu = marketConfig.Menus[0];

                    if (_askMenu != null && _askMenu.MenuItems.Count > 0) {
                        amount.SupportChangeAmount = true;
                        amount.IsDisplayAmount = _askMenu.MenuItems[0].IsSelected;
                        _askMenu.MenuItems[0].PropertyChanged += HandicapViewModel_PropertyChanged;
                        // The same amount object is shared by BidAsk and TradeHistory so both show
                        // the same setting.
                        BidAsk.AmountSet = amount;
                        BidAsk.Menu = _askMenu;
                        TradeHistory.AmountSet = amount;
                        if (amount.IsDisplayAmount) {
                            PrivotecCbas.Current.SendShow("盘口", "买卖盘金额显示");
                        }
                        return;
                    }
                }
            }
            // Fallback: no menu and a default amount object, with SupportChangeAmount never set to
            // true.
            BidAsk.Menu = null;
            BidAsk.AmountSet = amount;
            TradeHistory.AmountSet = amount;
        }

        private void HandicapViewModel_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e) {
            var menuItem = sender as MenuItemData;
            // Any IsSelected change builds a new amount object. On deselection IsDisplayAmount
            // keeps its default, and nothing is sent to PrivotecCbas.
            if (e.PropertyName.Equals("IsSelected")) {
                HandiCapAmountSet amount = new HandiCapAmountSet() { SupportChangeAmount = true };
                if (menuItem.IsSelected) {
                    amount.IsDisplayAmount = true;
                    PrivotecCbas.Current.SendShow("盘口", "买卖盘金额显示");
                }
                BidAsk.AmountSet = amount;
                TradeHistory.AmountSet = amount;
            }
        }

        void AddCbasStatus() {
            // The function is evaluated later, so it reports whatever tab SelectedIndex names at
            // that time under the "盘口" status.
            GlobalStatus status = new GlobalStatus {
                Func = () => GetDetailBoardStatus(SelectedIndex),
                StatusNameList = new System.Collections.Generic.List<string>() { "盘口" }
            };
            CbasData.StatusFuncRules.Add(status);
        }

        string GetDetailBoardStatus(int index) {
            // List.Find returns the default tuple (0, null) when no entry matches. The null name
            // then falls back to the first tab, so index 7 yields "盘口".
            return _tabMap.Find(t => t.Item1 == index).Item2 ?? _tabMap[0].Item2;
        }

        void TrySetHandicapStatus(string selected) {
            // Markets missing from DicMarktMap store nothing.
            var market = Security.Market.ToString();
            if (!QuoteDetailHandicapStatus.DicMarktMap.ContainsKey(market)) {
                return;
            }
            string key = QuoteDetailHandicapStatus.DicMarktMap[market];
            if (QuoteDetailHandicapStatus.ContainsKey(key)) {
                var config = QuoteDetailHandicapStatus[key];
                // An existing SelectedTab entry is always overwritten, even with the config-wide
                // default tab.
                if (config.ContainsKey("SelectedTab")) {
                    config["SelectedTab"].Value = selected;
                    return;
                }
                // Without an existing entry, a SelectedTab is added only when it differs from the
                // config-wide default, so choosing the default leaves the market's entry
                // unchanged.
                if (selected != QuoteDetailHandicapStatus.SelectedTab) {
                    config.Add("SelectedTab", new ParameterInfo {
                        Name = "SelectedTab",
                        Value = selected,
                        ValueType = "string"
                    });
                    return;
                }
            }
            else {
                // No entry yet for this key: one is created holding only the selected tab.
                HandicapStatus tabConfig = new HandicapStatus();
                tabConfig.Add("SelectedTab", new ParameterInfo {
                    Name = "SelectedTab",
                    Value = selected,
                    ValueType = "string"
                });
                QuoteDetailHandicapStatus.Add(key, tabConfig);
            }
        }

        /// <summary>
        /// Restores a market's stored tab only when it differs from the config-wide default. Every
        /// other case resets to index 0.
        /// </summary>
        void ApplyHandicapStatus(Security security) {
            var market = security.Market.ToString();
            if (QuoteDetailHandicapStatus.DicMarktMap.ContainsKey(market)) {
                var key = QuoteDetailHandicapStatus.DicMarktMap[market];
                if (QuoteDetailHandicapStatus.ContainsKey(key)) {
                    var config = QuoteDetailHandicapStatus[key];
                    if (config.ContainsKey("SelectedTab") && config["SelectedTab"].Value.ToString() != QuoteDetailHandicapStatus.SelectedTab) {
                        // Setting SelectedIndex here re-runs TrySetHandicapStatus and SendAction.
                        // A stored name absent from _tabMap finds the default tuple and selects
                        // index 0.
                        SelectedIndex = _tabMap.Find(t => t.Item2.Equals(config["SelectedTab"].Value.ToString())).Item1;
                        return;
                    }
                }
            }

            SelectedIndex = 0;
        }
        /// <summary>
        /// Hook run after all children hold the new security and before the menu config is rebuilt.
        /// </summary>
        virtual protected void OnSecurityChanged(Security security) { }
    }
}
