/*
 * Runs the quote page for one selected security: it holds the current security, passes each new
 * selection to the chart, information, handicap and chips child view models, and rebuilds the
 * chart menus for that security's market. Picking a security in either watch list box calls a
 * local handler that sets the Security property, and its setter reloads the trend and K-line menu
 * settings without waiting on the result. Left panel, right panel, bottom news and full screen
 * share one set of width, icon and visibility fields, and the isShowing flag decides whether
 * hiding or showing a side panel also stops or starts its data refresh. Panel states are written
 * back into the HandicapStateConfig entries so the saved layout follows the screen.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Interactivity;
using Privotec.Cbas;
using Privotec.Core;
using Privotec.Core.Common;
using Privotec.Core.Extension;
using Privotec.Core.Protocols;
using Privotec.Glue;
using Privotec.SelfStock.Common.Domain.Args;
using DrabeTia.Glue;
using DrabeTia.Page.BrowserAPI;
using DrabeTia.Page.Controller;
using DrabeTia.Page.Helpers;
using DrabeTia.Page.Views;
using DrabeTia.UI.Avalonia.Input;
using DrabeTia.Util;
using DrabeTia.Util.Extensions;
using DrabeTia.Util.Helpers;
using ReactiveUI;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reactive;
using System.Threading.Tasks;

namespace DrabeTia.Page.ViewModels
{
    /// <summary>
    /// 行情ViewModel
    /// </summary>
    public class QuoteViewModel : ViewModelBase
    {
        /// <summary>
        /// Set and cleared only by the start and stop refresh commands; while true, opening or
        /// closing a side panel also starts or stops that panel's data refresh.
        /// </summary>
        private bool isShowing = false;

        Security security;

        MenuStatus trendMenuStatus;

        MenuStatus kLineMenuStatus;

        private bool _isTrendKLineVisbile = true;

        private bool _isVisibleChips;

        private bool _isChipsVisible = true;

        private bool _isNewsVisible = true;

        private bool isLeftBarContentVisible = true;

        private bool isRightBarContentVisible = true;

        private bool _isVisibleChipsButton;

        private bool _isF10PageVisible;

        private bool _isF10TagChecked;

        private bool _isIntelligentDiagnosisVisible;

        private GridLength leftSideWidth = new GridLength(250);

        private GridLength rightSideWidth = new GridLength(280);

        private GridLength securityNewsListBoxHeight = new GridLength(190);

        /// <summary>
        /// Kept so its PropertyChanged handler can be removed before the next security's menu item
        /// is bound.
        /// </summary>
        private MenuItemData simpleF10MenuItem;

        /// <summary>
        /// Holds the gap menu whose children are bound to GapSelectPropertyChanged; kept so those
        /// handlers can be removed when the menu is rebuilt.
        /// </summary>
        private MenuItemData gapMenuItem;

        /// <summary>
        /// True once all of left panel, right panel and news area are closed, which is the
        /// full-screen state; FullScreenChanged reads it to choose between opening and closing.
        /// </summary>
        private bool isFullScreenVisible = false;

        private string leftIconGeometryKey = "DrawingGroup.LeftPanel";

        private string rightIconGeometryKey = "DrawingGroup.RightPanel";

        private string fullScreenIconGeometryKey = "DrawingGroup.FullScreenOpen";

        private HandicapStateConfig handicapStateConfig;

        private IndicatorConfig indicators;

        private Period period = Periods.trend;

        private List<IndicatorPeriod> quotePeriods;

        private object _securityNewsListBoxAPIObject;

        /// <summary>
        /// Filled when the view model is built, so the F10 panel has an API object before any
        /// binding reads it.
        /// </summary>
        private object _f10WidgetAPIObject = PageAPI.PageApiObject.GetObject();


        public QuoteViewModel()
        {
            // Runs first because the watch list handlers and the commands below use the child view
            // models it creates.
            InitViewModels();

            //注册个股变化通知
            MainController.Instance.SelfStock.SelfStockChanged += SelfStock_SelfStockChanged;

            // Each command only forwards to a private handler below; F10PageHideShowCommand is not
            // assigned here.
            LeftHideShowCommand = ReactiveCommand.Create<RoutedEventArgs>(LeftHideShowChanged);
            RightHideShowCommand = ReactiveCommand.Create<RoutedEventArgs>(RightHideShowChanged);
            FullScreenCommand = ReactiveCommand.Create<RoutedEventArgs>(FullScreenChanged);
            StartRefreshDataCommand = ReactiveCommand.Create(StartRefreshDataHandler);
            StopRefreshDataCommand = ReactiveCommand.Create(StopRefreshDataHandler);
            CheckedIntelligentDiagnosisCommand = ReactiveCommand.Create<bool>(CheckedIntelligentDiagnosisHandler);
            CheckedF10BoardWidgetCommand = ReactiveCommand.Create<bool>(CheckedF10BoardWidgetHandler);
            CheckedPeriodsCommand = ReactiveCommand.Create(CheckedPeriodsHandler);
        }

        private void SelfStock_SelfStockChanged(object sender, SelfStockChangedEventArgs args)
        {
            if (Security != null)
            {
                Security.IsBadSecurity();
            }
        }

        /// <summary>
        /// 子ViewModel初始化
        /// </summary>
        protected virtual void InitViewModels()
        {
            // Sends one selection to this view model and to the four child view models, writing
            // only where the value differs. The children are compared with sec itself, so they
            // still get it even when the Security setter refuses it.
            void SecurityChanged(object sender, Security sec)
            {
                if (Security != sec)
                {
                    Security = sec;
                }

                if (ChartAndCrossLineMaskViewModel.Security != sec)
                {
                    ChartAndCrossLineMaskViewModel.Security = sec;
                }

                if (InfomationViewModel.Security != sec)
                {
                    InfomationViewModel.Security = sec;
                }

                if (HandicapViewModel.Security != sec)
                {
                    HandicapViewModel.Security = sec;
                }

                if (ChipsViewModel.Security != sec)
                {
                    ChipsViewModel.Security = sec;
                }
            }

            SecurityListViewModel = new SecurityListViewModel();
            ChartAndCrossLineMaskViewModel = new ChartAndCrossLineMaskViewModel();
            InfomationViewModel = new InfomationViewModel();
            InfomationViewModel.MessageChannel += InfomationViewModelMessageChannel;
            HandicapViewModel = new HandicapViewModel(this);
            ChipsViewModel = new ChipsViewModel();
            //注册证券改变通知 到自选股和他人选股模块通知事件
            SecurityListViewModel.OtherWatchListBoxViewModel.SecurityChangedNotifyEvent += SecurityChanged;
            SecurityListViewModel.SelfWatchListBoxViewModel.SecurityChangedNotifyEvent += SecurityChanged;
        }

        private void ShowUserLoginAction()
        {

        }

        private void ShowGusetRegAction()
        {

        }

        //开始刷新盘口及自选列表
        public ReactiveCommand<Unit, Unit> StartRefreshDataCommand { get; private set; }
        //停止刷新盘口及自选列表
        public ReactiveCommand<Unit, Unit> StopRefreshDataCommand { get; private set; }
        //右侧盘口智能诊断checkbox选中状态改变
        public ReactiveCommand<bool, Unit> CheckedIntelligentDiagnosisCommand { get; private set; }
        //右侧盘口F10资料checkbox选中状态改变
        public ReactiveCommand<bool, Unit> CheckedF10BoardWidgetCommand { get; private set; }
        //周期选择发生变化
        public ReactiveCommand<Unit, Unit> CheckedPeriodsCommand { get; private set; }
        public SecurityListViewModel SecurityListViewModel { get; private set; }
        public InfomationViewModel InfomationViewModel { get; private set; }
        public ChartAndCrossLineMaskViewModel ChartAndCrossLineMaskViewModel { get; private set; }
        public HandicapViewModel HandicapViewModel { get; protected set; }
        public ChipsViewModel ChipsViewModel { get; private set; }

        /// <summary>
        /// Security
        /// </summary>
        /// <value></value>
        public Security Security
        {
            get { return security; }
            set
            {
                // A value that fails IsBad or IsBadSecurity is dropped silently and the current
                // security stays as it is.
                if (value.IsBad())
                {
                    return;
                }

                if (value.IsBadSecurity())
                {
                    return;
                }

                // Nothing below checks whether the value really changed, so setting the same
                // security again reloads the menus and runs SecurityChangeAction again.
                this.RaiseAndSetIfChanged(ref security, value);
                // The menu load runs in the background; a failure is only logged, and the setter
                // never waits for it.
                _ = UpdateMenuConfig(value).ContinueWith(t => Logger.Warning(t.Exception?.ToString(), true), TaskContinuationOptions.OnlyOnFaulted);

                // The chips button shows only when the feature switch is on and ChipsViewModel
                // reports support for this security; otherwise it is hidden.
                if (FunctionSwitchHelper.GetInstance().IsDisplayChips)
                {
                    IsVisibleChipsButton = ChipsViewModel.IsSupportChips(value);
                }
                else
                {
                    IsVisibleChipsButton = false;
                }

                SecurityChangeAction?.Invoke(value);
                // Only hides chips for OTC funds and foreign markets; for other securities the
                // chips state stays as it was.
                if (value.IsOtcFund() || value.Market.IsOneOfForeign())
                {//如果是场外基金 或者国际指数则显示筹码须隐藏筹码

                    IsVisibleChips = false;
                }

            }
        }

        public Action<Security> SecurityChangeAction { get; set; }

        public Action ShowF10Action { get; set; }

        public MenuStatus TrendMenuStatus { get => trendMenuStatus; set => this.RaiseAndSetIfChanged(ref trendMenuStatus, value); }

        public MenuStatus KLineMenuStatus { get => kLineMenuStatus; set => this.RaiseAndSetIfChanged(ref kLineMenuStatus, value); }

        public bool IsVisibleChips
        {
            get => _isVisibleChips;
            set
            {
                // Every set, even with the same value, passes the value on to
                // ChipsViewModel.DeepVisible and sends the action below.
                this.RaiseAndSetIfChanged(ref _isVisibleChips, value);
                this.ChipsViewModel.DeepVisible = value;//深度筹码的可视状态通知深度筹码对象更新


                PrivotecCbas.Current.SendAction(CbasKeyInput.NoneKey, new CbasMouseInput { Left_value = CbasUserInput.Down },
                 new[] { "个股", "图表", "K线", "筹码" });
            }
        }

        /// <summary>
        /// The button flag is also copied into ChipsViewModel.IsVisible, so hiding the button hides
        /// the chips view as well.
        /// </summary>
        public bool IsVisibleChipsButton { get => _isVisibleChipsButton; set { this.RaiseAndSetIfChanged(ref _isVisibleChipsButton, value); this.ChipsViewModel.IsVisible = value; } }

        /// <summary>
        /// 是否可见左右切换的行情图表和分析图表
        /// </summary>
        /// <value></value>
        public bool IsTrendKLineVisible
        {
            get { return _isTrendKLineVisbile; }
            set
            {
                this.RaiseAndSetIfChanged(ref _isTrendKLineVisbile, value);
            }
        }

        /// <summary>
        /// 区分筹码、F10、智能诊断位置
        /// </summary>
        /// <value></value>
        public bool IsChipsVisible
        {
            get { return _isChipsVisible; }
            set
            {
                this.RaiseAndSetIfChanged(ref _isChipsVisible, value);
            }
        }

        /// <summary>
        /// 区分筹码、F10、智能诊断位置
        /// </summary>
        /// <value></value>
        public bool IsNewsVisible
        {
            get { return _isNewsVisible; }
            set
            {
                this.RaiseAndSetIfChanged(ref _isNewsVisible, value);
            }
        }

        /// <summary>
        /// 右侧盘口F10资料WEB显示控制
        /// </summary>
        /// <value></value>
        public bool IsF10PageVisible
        {
            get { return _isF10PageVisible; }
            set
            {
                this.RaiseAndSetIfChanged(ref _isF10PageVisible, value);
            }
        }

        /// <summary>
        /// 右侧盘口F10资料checkbox选中状态标记
        /// </summary>
        /// <value></value>
        public bool IsF10TagChecked
        {
            get { return _isF10TagChecked; }
            set
            {
                this.RaiseAndSetIfChanged(ref _isF10TagChecked, value);
            }
        }

        /// <summary>
        /// 右侧盘口智能诊断WEB显示控制
        /// </summary>
        /// <value></value>
        public bool IsIntelligentDiagnosisVisible
        {
            get { return _isIntelligentDiagnosisVisible; }
            set
            {
                this.RaiseAndSetIfChanged(ref _isIntelligentDiagnosisVisible, value);
            }
        }

        //获取行情菜单配置
        private async Task UpdateMenuConfig(Security security)
        {
            // Cleared first so a change is always raised, even when the config returns the same
            // MenuStatus object for the new market.
            TrendMenuStatus = null;
            // Menu settings are looked up by the market's string form; a missing config or market
            // gives null, and the trend branch below then clears the simple F10 data.
            var trendMenuStatus = ChartAndCrossLineMaskViewModel.TrendMenuConfig?.GetMarketConfig($"{security.Market}");

            // Visibility is set before the status is published, so bound menus never show the
            // simple F10 item for a market that does not allow it.
            UpdateSimpleF10MenuVisibility(security, trendMenuStatus);

            this.TrendMenuStatus = trendMenuStatus;

            if (this.trendMenuStatus != null)
            {//左右切换配置成功
                // The old handler is removed before a new item is looked up, so each item has at
                // most one handler from this view model.
                if (simpleF10MenuItem != null)
                {
                    simpleF10MenuItem.PropertyChanged -= SimpleF10PropertyChanged;
                }

                simpleF10MenuItem = trendMenuStatus.Menus?.Where(t => t.Identity.Equals("Tool")).FirstOrDefault()?.MenuItems
                    ?.Where(t => t.Identity.Equals("SimpleF10")).FirstOrDefault();

                if (simpleF10MenuItem != null)
                {//绑定简易F10选中事件
                    simpleF10MenuItem.PropertyChanged += SimpleF10PropertyChanged;

                    //如果简易F10需要自动选中则加载数据回显
                    if (simpleF10MenuItem.IsSelected == true)
                    {
                        // The await lets the user pick another security meanwhile; the check below
                        // drops the data if Security has moved on, so an older fetch cannot
                        // overwrite a newer one.
                        var simpleF10Data = await FetchHelper.FetchSimpleF10Data(security);
                        //2、行情简易F10数据
                        if (security == Security)
                        {
                            ChartAndCrossLineMaskViewModel.SimpleF10Data = simpleF10Data;
                        }
                    }
                    else
                    {
                        ChartAndCrossLineMaskViewModel.SimpleF10Data = null;
                    }
                }
            }
            else
            {
                ChartAndCrossLineMaskViewModel.SimpleF10Data = null;
            }

            // The K-line menu is loaded only after the simple F10 fetch above finishes, so
            // KLineMenuStatus may lag behind TrendMenuStatus for a moment.
            var klineMenuStatus = ChartAndCrossLineMaskViewModel.KLineMenuConfig?.GetMarketConfig($"{security.Market}");

            this.KLineMenuStatus = klineMenuStatus;


            if (this.kLineMenuStatus != null)
            {//图表菜单配置成功
                //图形菜单 解除绑定
                if (gapMenuItem != null)
                {
                    // Handlers are removed from the old gap menu's children before the new menu
                    // replaces it, so older menu objects stop driving GapCount.
                    if (gapMenuItem.IsHaveChildren)
                    {
                        gapMenuItem.Children.ForEach(k => k.PropertyChanged -= this.GapSelectPropertyChanged);
                    }
                }
                gapMenuItem = klineMenuStatus.Menus?.Where(t => t.Identity.Equals("Tool")).FirstOrDefault()?.MenuItems
                    ?.Where(t => t.Identity.Equals("ShowGap")).FirstOrDefault();

                if (gapMenuItem != null)
                {
                    if (gapMenuItem.IsHaveChildren)
                    {
                        gapMenuItem.Children.ForEach(t =>
                        {//绑定缺口选中事件
                            t.PropertyChanged += GapSelectPropertyChanged;
                            // A child already selected in the config is applied at once, so a
                            // saved choice such as gap_3 sets GapCount to 3 without a click.
                            if (t.IsSelected == true)
                            {

                                UpdateGapDisplay(t);
                            }
                        });
                    }
                }
            }
        }

        //简易F10仅沪深A股及退市板块可见
        private static void UpdateSimpleF10MenuVisibility(Security security, MenuStatus menuStatus)
        {
            // Returns without changing anything when any level of the menu tree (Menus, the Tool
            // menu, its MenuItems or the SimpleF10 item) is missing.
            if (menuStatus?.Menus == null)
            {
                return;
            }

            var toolMenu = menuStatus.Menus.FirstOrDefault(item => item.Identity.Equals("Tool"));
            if (toolMenu?.MenuItems == null)
            {
                return;
            }

            var simpleF10Item = toolMenu.MenuItems.FirstOrDefault(item => item.Identity.Equals("SimpleF10"));
            if (simpleF10Item == null)
            {
                return;
            }

            // Visible only for Shanghai and Shenzhen A shares or the StockOff market.
            simpleF10Item.MenuItemIsVisible = security.Market.IsOneOfShanghaiShenzhenStockA() || security.Market == Markets.StockOff;

            // The Tool menu is hidden when none of its items is visible, for example when
            // SimpleF10 is its only item and the security is from a foreign market.
            toolMenu.MenuIsVisible = toolMenu.MenuItems.Any(item => item.MenuItemIsVisible);
        }

        private void GapSelectPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Works like a radio group: only a change on a selected child does anything, and
            // setting the others to false fires this handler again but returns here at once,
            // because those children are not selected.
            if (sender is MenuItemData subMenuItem && subMenuItem.IsSelected == true)
            {
                this.gapMenuItem.Children.ForEach(t =>
                {
                    if (t != sender)
                    {
                        t.IsSelected = false;
                    }
                    else
                    {
                        // GapCount is set before the action is sent, so the action's last label
                        // part uses the new count: the zero case gives its own label, and gap_2
                        // puts 2 into the label.
                        UpdateGapDisplay(subMenuItem);

                        PrivotecCbas.Current.SendAction(CbasKeyInput.NoneKey, new CbasMouseInput { Left_value = CbasUserInput.Down },
                        new[] { "个股", "图表", "K线", "工具", "缺口显示", $"{(this.ChartAndCrossLineMaskViewModel.GapCount == 0 ? "隐藏" : $"显示{this.ChartAndCrossLineMaskViewModel.GapCount}个")}", "打开" });
                    }
                });
            }
        }

        private void UpdateGapDisplay(MenuItemData data)
        {
            // A null item or any identity outside gap_1 to gap_5 gives 0.
            ChartAndCrossLineMaskViewModel.GapCount = data?.Identity switch
            {
                "gap_1" => 1,
                "gap_2" => 2,
                "gap_3" => 3,
                "gap_4" => 4,
                "gap_5" => 5,
                _ => 0
            };

        }

        /// <summary>
        /// async void has no task to carry errors, so every failure, including a wrong sender type
        /// in the cast, is caught and logged here.
        /// </summary>
        private async void SimpleF10PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            try
            {
                // Only IsSelected changes fetch or clear data; other property changes on the item
                // are ignored.
                if (e.PropertyName.Equals("IsSelected"))
                {
                    if (((MenuItemData)sender).IsSelected)
                    {
                        var simpleF10Data = await FetchHelper.FetchSimpleF10Data(Security);
                        //2、行情简易F10数据
                        ChartAndCrossLineMaskViewModel.SimpleF10Data = simpleF10Data;
                    }
                    else
                    {
                        ChartAndCrossLineMaskViewModel.SimpleF10Data = null;
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Warning(ex.Message + ex.StackTrace, true);
            }
        }

        public void OutSideSetWatchSecurity(object sender, Security sec)
        {
            // The pointer index is reset to -1 before the list selection moves to the security
            // given from outside.
            ChartAndCrossLineMaskViewModel.PointerIndex = -1;
            SecurityListViewModel.SetSelectedSecurity(sender, sec);
        }

        /// <summary>
        /// Only sets the flag; refresh actually starts the next time a side panel is opened.
        /// </summary>
        private void StartRefreshDataHandler()
        {
            isShowing = true;

        }

        private void StopRefreshDataHandler()
        {
            isShowing = false;

        }

        /// <summary>
        /// Checking hides the chart, chips and news areas and shows the diagnosis panel; unchecking
        /// hides only the panel, and CheckedPeriodsHandler is what brings the other areas back.
        /// </summary>
        private void CheckedIntelligentDiagnosisHandler(bool isChecked)
        {
            if (isChecked)
            {
                IsTrendKLineVisible = false;
                IsChipsVisible = false;
                IsNewsVisible = false;
                IsIntelligentDiagnosisVisible = true;
            }
            else
            {
                IsIntelligentDiagnosisVisible = false;
            }
        }

        /// <summary>
        /// Works like the diagnosis handler, but for the F10 panel, and it also sends an action
        /// when checked.
        /// </summary>
        private void CheckedF10BoardWidgetHandler(bool isChecked)
        {
            if (isChecked)
            {
                IsTrendKLineVisible = false;
                IsChipsVisible = false;
                IsNewsVisible = false;
                IsF10PageVisible = true;

                PrivotecCbas.Current.SendAction(CbasKeyInput.NoneKey, CbasMouseInput.LeftButtonDown,
                new[] { "个股", "资料" });
            }
            else
            {
                IsF10PageVisible = false;
            }
        }

        /// <summary>
        /// Picking a period restores the chart, chips and news areas that the diagnosis or F10
        /// handlers hid; each flag is set only when it is false.
        /// </summary>
        private void CheckedPeriodsHandler()
        {
            if (!IsTrendKLineVisible)
            {
                IsTrendKLineVisible = true;
            }

            if (!IsChipsVisible)
            {
                IsChipsVisible = true;
            }

            if (!IsNewsVisible)
            {
                IsNewsVisible = true;
            }
        }

        public ReactiveCommand<RoutedEventArgs, Unit> LeftHideShowCommand { get; private set; }

        public ReactiveCommand<RoutedEventArgs, Unit> RightHideShowCommand { get; private set; }

        public ReactiveCommand<RoutedEventArgs, Unit> FullScreenCommand { get; private set; }


        public ReactiveCommand<RoutedEventArgs, Unit> F10PageHideShowCommand { get; private set; }

        /// <summary>
        /// 左侧模块内容是否可见
        /// </summary>
        /// <value></value>
        public bool IsLeftBarContentVisible
        {
            get { return isLeftBarContentVisible; }
            set
            {
                this.RaiseAndSetIfChanged(ref isLeftBarContentVisible, value);
            }
        }

        /// <summary>
        /// 右侧模块内容是否可见
        /// </summary>
        /// <value></value>
        public bool IsRightBarContentVisible
        {
            get { return isRightBarContentVisible; }
            set
            {
                this.RaiseAndSetIfChanged(ref isRightBarContentVisible, value);
            }
        }

        /// <summary>
        /// Applies the saved states for the WatchListBox and QuoteDetailLayout entries when set; a
        /// null config or a missing entry leaves that panel as it is. This property raises no
        /// change notification.
        /// </summary>
        public HandicapStateConfig HandicapStateConfig
        {
            get => handicapStateConfig;
            set
            {
                handicapStateConfig = value;

                var leftBarState = value?.HandicapStates?.FirstOrDefault((it) => { return it.Identity == "WatchListBox"; });

                var rightBarState = value?.HandicapStates?.FirstOrDefault((it) => { return it.Identity == "QuoteDetailLayout"; });

                if (leftBarState != null)
                {
                    // HideOrShowLeftBarContent writes the same state back into this entry, so
                    // applying it does not change the config.
                    HideOrShowLeftBarContent(leftBarState.State);
                }

                if (rightBarState != null)
                {
                    HideOrShowRightBarContent(rightBarState.State);
                }
            }
        }

        /// <summary>
        /// 左侧面板宽度
        /// </summary>
        /// <value></value>
        public GridLength LeftSideWidth { get => leftSideWidth; set => this.RaiseAndSetIfChanged(ref leftSideWidth, value); }

        /// <summary>
        /// 右侧面板宽度
        /// </summary>
        /// <value></value>
        public GridLength RightSideWidth { get => rightSideWidth; set => this.RaiseAndSetIfChanged(ref rightSideWidth, value); }

        /// <summary>
        /// 行情页底部信息模块高度
        /// </summary>
        /// <value></value>
        public GridLength SecurityNewsListBoxHeight { get => securityNewsListBoxHeight; set => this.RaiseAndSetIfChanged(ref securityNewsListBoxHeight, value); }

        /// <summary>
        /// 左侧面板按钮图标
        /// </summary>
        /// <value></value>
        public string LeftIconGeometryKey { get => leftIconGeometryKey; set => this.RaiseAndSetIfChanged(ref leftIconGeometryKey, value); }

        /// <summary>
        /// 右侧面板按钮图标
        /// </summary>
        /// <value></value>
        public string RightIconGeometryKey { get => rightIconGeometryKey; set => this.RaiseAndSetIfChanged(ref rightIconGeometryKey, value); }

        public string FullScreenIconGeometryKey { get => fullScreenIconGeometryKey; set => this.RaiseAndSetIfChanged(ref fullScreenIconGeometryKey, value); }

        /// <summary>
        /// Toggles from the current visibility: a visible panel gets Close and a hidden one gets
        /// Open, with an action sent for each case.
        /// </summary>
        private void LeftHideShowChanged(RoutedEventArgs args)
        {
            EnumShowOrHide stateValue;
            if (IsLeftBarContentVisible)
            {
                stateValue = EnumShowOrHide.Close;
                PrivotecCbas.Current.SendAction(CbasKeyInput.NoneKey, new CbasMouseInput() { Right_value = CbasUserInput.Down }, new[] { "个股", "图表", "左侧列表", "关闭" });
            }
            else
            {
                PrivotecCbas.Current.SendAction(CbasKeyInput.NoneKey, new CbasMouseInput() { Right_value = CbasUserInput.Down }, new[] { "个股", "图表", "左侧列表", "打开" });
                stateValue = EnumShowOrHide.Open;
            }
            HideOrShowLeftBarContent(stateValue);
        }
        private void RightHideShowChanged(RoutedEventArgs args)
        {
            EnumShowOrHide stateValue;
            if (IsRightBarContentVisible)
            {
                stateValue = EnumShowOrHide.Close;
                PrivotecCbas.Current.SendAction(CbasKeyInput.NoneKey, new CbasMouseInput() { Right_value = CbasUserInput.Down }, new[] { "个股", "图表", "右侧盘口", "关闭" });
            }
            else
            {
                stateValue = EnumShowOrHide.Open;
                PrivotecCbas.Current.SendAction(CbasKeyInput.NoneKey, new CbasMouseInput() { Right_value = CbasUserInput.Down }, new[] { "个股", "图表", "右侧盘口", "打开" });
            }
            HideOrShowRightBarContent(stateValue);
        }


        /// <summary>
        /// isFullScreenVisible true means every area is closed, so a press opens all three;
        /// otherwise it closes all three. Ctrl+W calls this with null args, which is fine because
        /// args is not read.
        /// </summary>
        private void FullScreenChanged(RoutedEventArgs args)
        {
            EnumShowOrHide stateValue;
            if (isFullScreenVisible)
            {
                stateValue = EnumShowOrHide.Open;
                PrivotecCbas.Current.SendAction(CbasKeyInput.NoneKey, new CbasMouseInput() { Right_value = CbasUserInput.Down }, new[] { "个股", "图表", "全屏", "关闭" });
            }
            else
            {
                stateValue = EnumShowOrHide.Close;
                PrivotecCbas.Current.SendAction(CbasKeyInput.NoneKey, new CbasMouseInput() { Right_value = CbasUserInput.Down }, new[] { "个股", "图表", "全屏", "打开" });
            }
            // Left is changed before right, and each one checks the other's visibility to decide
            // whether to change the full-screen icon.
            HideOrShowLeftBarContent(stateValue);
            HideOrShowRightBarContent(stateValue);
            InfomationViewModel.HideOrShowNewsInfoContent(stateValue);

            PrivotecCbas.Current.SendShow(new[] { "个股", "图表", "全屏" });
        }

        /// <summary>
        /// Close sets width 0 and swaps the icon; Open and Left_Open give back the 250 width that
        /// leftSideWidth starts with. Any other value changes no field in the switch but is still
        /// stored in the config below.
        /// </summary>
        private void HideOrShowLeftBarContent(EnumShowOrHide value)
        {
            switch (value)
            {
                case EnumShowOrHide.Close:
                    IsLeftBarContentVisible = false;
                    LeftSideWidth = new GridLength(0);
                    LeftIconGeometryKey = "DrawingGroup.RightPanel";
                    // Enters the full-screen state only when the right panel and the news tab
                    // content are closed as well.
                    if (IsRightBarContentVisible == false && InfomationViewModel.IsPrivotecTabControlContentVisible == false)
                    {
                        HideOrShowFullScreenContent(false);
                    }
                    // The watch list refresh follows the panel only while the page is marked as
                    // showing.
                    if (isShowing)
                    {
                        SecurityListViewModel.StopRefreshData();
                    }

                    break;
                case EnumShowOrHide.Left_Open:
                case EnumShowOrHide.Open:
                    IsLeftBarContentVisible = true;
                    LeftSideWidth = new GridLength(250);
                    LeftIconGeometryKey = "DrawingGroup.LeftPanel";
                    if (IsRightBarContentVisible == true && InfomationViewModel.IsPrivotecTabControlContentVisible == true)
                    {
                        HideOrShowFullScreenContent(true);
                    }

                    if (isShowing)
                    {
                        SecurityListViewModel.StartRefreshData();
                    }
                    break;
            }

            // The new state is stored in the WatchListBox entry so a saved layout matches the
            // screen; with no config or no such entry nothing is stored.
            var leftBarState = HandicapStateConfig?.HandicapStates?.FirstOrDefault((item) => { return item.Identity == "WatchListBox"; });

            if (leftBarState != null)
            {
                leftBarState.State = value;
            }
        }
        /// <summary>
        /// Same as HideOrShowLeftBarContent but for the right panel: width 280 when open, the
        /// handicap refresh instead of the watch list refresh, and the QuoteDetailLayout entry.
        /// </summary>
        public void HideOrShowRightBarContent(EnumShowOrHide value)
        {

            switch (value)
            {
                case EnumShowOrHide.Close:
                    IsRightBarContentVisible = false;
                    RightSideWidth = new GridLength(0);
                    // The right panel's icon keys are the other way round from the left panel's:
                    // closing it shows LeftPanel and opening it shows RightPanel.
                    RightIconGeometryKey = "DrawingGroup.LeftPanel";

                    if (IsLeftBarContentVisible == false && InfomationViewModel.IsPrivotecTabControlContentVisible == false)
                    {
                        HideOrShowFullScreenContent(false);
                    }
                    if (isShowing)
                    {
                        HandicapViewModel.StopRefreshData();
                    }
                    break;
                case EnumShowOrHide.Left_Open:
                case EnumShowOrHide.Open:
                    IsRightBarContentVisible = true;
                    RightSideWidth = new GridLength(280);
                    RightIconGeometryKey = "DrawingGroup.RightPanel";
                    if (IsLeftBarContentVisible == true && InfomationViewModel.IsPrivotecTabControlContentVisible == true)
                    {
                        HideOrShowFullScreenContent(true);
                    }
                    if (isShowing)
                    {
                        HandicapViewModel.StartRefreshData();
                    }
                    break;
            }

            var rightBarState = HandicapStateConfig?.HandicapStates?.FirstOrDefault((item) => { return item.Identity == "QuoteDetailLayout"; });

            if (rightBarState != null)
            {
                rightBarState.State = value;
            }
        }

        /// <summary>
        /// Called through InfomationViewModel.MessageChannel: Open gives the news area 190, Close
        /// shrinks it to 24, and Left_Open changes nothing.
        /// </summary>
        private void InfomationViewModelMessageChannel(EnumShowOrHide value)
        {
            switch (value)
            {
                case EnumShowOrHide.Open:
                    SecurityNewsListBoxHeight = new GridLength(190);
                    if (IsLeftBarContentVisible == true && IsRightBarContentVisible == true)
                    {
                        HideOrShowFullScreenContent(true);
                    }

                    break;
                case EnumShowOrHide.Close:
                    SecurityNewsListBoxHeight = new GridLength(24);
                    if (IsLeftBarContentVisible == false && IsRightBarContentVisible == false)
                    {
                        HideOrShowFullScreenContent(false);
                    }
                    break;
                case EnumShowOrHide.Left_Open:
                    break;
                default:
                    // Any other value sets the height to 0 only when it is the enum's zero value.
                    // If that zero value is Open, Close or Left_Open, an earlier case takes it
                    // first, and this branch changes nothing.
                    if (value == default(EnumShowOrHide))
                    {
                        SecurityNewsListBoxHeight = new GridLength(0);
                    }
                    break;
            }
        }

        /// <summary>
        /// The parameter means all areas are open, not full screen: true clears isFullScreenVisible
        /// and shows the FullScreenOpen icon, false sets it and shows FullScreenClose.
        /// </summary>
        private void HideOrShowFullScreenContent(bool isFullScreen)
        {
            if (isFullScreen == true)
            {
                isFullScreenVisible = false;
                FullScreenIconGeometryKey = "DrawingGroup.FullScreenOpen";
            }
            else
            {
                isFullScreenVisible = true;
                FullScreenIconGeometryKey = "DrawingGroup.FullScreenClose";
            }
        }

        public IndicatorConfig Indicators
        {
            get => indicators;
            // Raises no change notification of its own; it pushes the config to the chart and
            // refreshes QuotePeriods, and it needs a non-null value because IndicatorPeriods is
            // read from it.
            set
            {
                indicators = value;
                ChartAndCrossLineMaskViewModel.Indicators = value;
                QuotePeriods = value.IndicatorPeriods;
            }
        }

        public Period Period
        {
            get => period;
            set
            {
                // The chart gets the period only on a real change, so setting the same period
                // again does not reload it.
                if (period != value)
                {
                    this.RaiseAndSetIfChanged(ref period, value);
                    ChartAndCrossLineMaskViewModel.Period = value;
                }
            }
        }
        public List<IndicatorPeriod> QuotePeriods
        {
            get { return quotePeriods; }
            set
            {
                this.RaiseAndSetIfChanged(ref quotePeriods, value);
            }
        }

        /// <summary>
        /// 行情页面底部新闻列表BrowserAPI对象
        /// </summary>
        /// <value>启动行情页面后需要设置此属性</value>
        public object SecurityNewsListBoxAPIObject { get => _securityNewsListBoxAPIObject; set => this.RaiseAndSetIfChanged(ref _securityNewsListBoxAPIObject, value); }

        /// <summary>
        /// 右侧盘口页面F10WebBrowser显示的HTML页面PageAPIObject对象
        /// </summary>
        /// <value></value>
        public object F10WidgetAPIObject { get => _f10WidgetAPIObject; set => this.RaiseAndSetIfChanged(ref _f10WidgetAPIObject, value); }

        //TAB下快捷键处理
        public void TabItemHotKey(object sender, HotKeyEventArgs keyEventArgs)
        {
            // Enter and F5 both call the period navigation action with true, if one is set.
            switch (keyEventArgs.Key)
            {

                case Key.Enter:
                case Key.F5:
                    MainController.Instance.MainViewModel.ElfKeyBoardViewModel.QuotePanelPeroidNavigateAction?.Invoke(true);
                    break;

                case Key.F10:
                    // Only the flag changes here and an action is sent; the F10 page itself is not
                    // shown by this code.
                    IsF10TagChecked = true;

                    PrivotecCbas.Current.SendAction(CbasKeyInput.NoneKey, CbasMouseInput.LeftButtonDown,
                    new[] { "个股", "F10资料" });
                    break;

                case Key.Insert:
                    // Insert and Delete both call the same toggle, but each only when the
                    // watch-list button label shows the matching direction: Insert acts when the
                    // button offers to add and Delete when it offers to remove. Pressing the key
                    // for the other direction does nothing.
                    if (HandicapViewModel.SecurityInfo.DeleteOrAddWatchText.Equals("加自选"))
                    {
                        DeleteOrAddWatchSecurity(Security);
                    }

                    break;
                case Key.Delete:
                    if (HandicapViewModel.SecurityInfo.DeleteOrAddWatchText.Equals("删自选"))
                    {
                        DeleteOrAddWatchSecurity(Security);
                    }
                    break;
                case Key.W:
                    // Needs Control and no other modifier, since the whole modifier value is
                    // compared, so Ctrl+Shift+W does nothing.
                    if (keyEventArgs.KeyModifiers.Equals(KeyModifiers.Control))
                    {
                        FullScreenChanged(null);
                    }
                    break;
                default:
                    break;
            }

        }



        /// <summary>
        /// 加入或删除自选股
        /// </summary>
        public void DeleteOrAddWatchSecurity(Security sec)
        {
            // Start and end are logged even when the change fails, and only the work in between is
            // wrapped.
            Logger.Info("STARTDeleteOrAddWatchSecurity", true);
            try
            {
                //1、判断是否加入自选股票
                if (MainController.Instance.SelfStock.CurrentSecuities.Contains(sec))
                {
                    //删除自选股
                    MainController.Instance.SelfStock.Remove(sec);
                    // The button label is changed only after the remove or add call returns; if
                    // that call throws, the label stays as it was.
                    this.HandicapViewModel.SecurityInfo.DeleteOrAddWatchText = "加自选";
                }
                else
                {
                    //添加自选股
                    MainController.Instance.AddStock(sec);
                    this.HandicapViewModel.SecurityInfo.DeleteOrAddWatchText = "删自选";
                }
            }
            catch (Exception ex)
            {
                Logger.Error($"{ex.Message} {ex.StackTrace}", true);
            }
            Logger.Info("ENDDeleteOrAddWatchSecurity", true);
        }
    }
}
