/*
 * Drives a single-security quote page. It owns child view models for the watch lists, chart, news,
 * order book and chips, and passes a newly selected security to each of them when either watch
 * list raises a change. Each side panel keeps paired state: a bool, a GridLength and an icon key.
 * Every hide/show goes through HideOrShowLeftBarContent, HideOrShowRightBarContent or the news
 * message channel, which also recompute the full-screen flag and write the state back into
 * HandicapStateConfig. Child panels start or stop refreshing only while isShowing is set by the
 * start/stop commands. Setting Security rebuilds the trend and K-line menus for its market and
 * moves the listeners onto the new simple F10 and gap menu items.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Interactivity;
using Avalonia.Media;
using Privotec.Cbas;
using Privotec.Core;
using Privotec.Core.Extension;
using Privotec.Glue;
using Privotec.SelfStock.Common.Domain.Args;
using DrabeTia.Glue;
using PageAPI = DrabeTia.Page.BrowserAPI.PageAPI;
using DrabeTia.Page.Controller;
using DrabeTia.Page.Helpers;
using DrabeTia.Page.Interfaces;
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
using System.Reactive.Linq;
using System.Threading.Tasks;

namespace DrabeTia.Page.ViewModels
{
    /// <summary>
    /// The backing fields below hold the page state, and each setter notifies through
    /// RaiseAndSetIfChanged, which raises a change only when the new value differs from the stored
    /// one.
    /// </summary>
    public class QuoteViewModel : ViewModelBase
    {
        /// <summary>
        /// Holds the last accepted security; it stays null until a value passes the checks in the
        /// Security setter, and a rejected value leaves it unchanged.
        /// </summary>
        private Security security;

        /// <summary>
        /// 走势菜单状态
        /// </summary>
        private MenuStatus trendMenuStatus;

        /// <summary>
        /// K线菜单状态
        /// </summary>
        private MenuStatus kLineMenuStatus;

        /// <summary>
        /// Whether the chips panel is expanded; the setter mirrors it into
        /// ChipsViewModel.DeepVisible.
        /// </summary>
        private bool _isVisibleChips;
        /// <summary>
        /// Whether the chips toggle button is shown; the setter mirrors it into
        /// ChipsViewModel.IsVisible, and the Security setter recomputes it for every accepted
        /// security.
        /// </summary>
        private bool _isVisibleChipsButton;

        /// <summary>
        /// Set by StartRefreshDataCommand and cleared by StopRefreshDataCommand; the side-panel
        /// helpers start or stop child refresh only while it is true.
        /// </summary>
        private bool isShowing = false;
        /// <summary>
        /// Chart, chips and news start visible; the F10 and diagnosis handlers turn these three off
        /// when their view opens, and CheckedPeriodsHandler turns them back on.
        /// </summary>
        private bool _isTrendKLineVisbile = true;
        private bool _isChipsVisible = true;
        private bool _isNewsVisible = true;
        private bool _isF10PageVisible = false;
        private bool _isF10TagChecked = false;
        private bool _isIntelligentDiagnosisVisible = false;

        /// <summary>
        /// The child view models are built first because the commands and handlers below
        /// dereference them without null checks.
        /// </summary>
        public QuoteViewModel()
        {
            InitViewModels();

            MainController.Instance.SelfStock.SelfStockChanged += SelfStock_SelfStockChanged;

            // The three panel commands take routed event args only to match the view binding; the
            // handlers never read them.
            this.LeftHideShowCommand = ReactiveCommand.Create<RoutedEventArgs>(LeftHideShowChanged);
            this.RightHideShowCommand = ReactiveCommand.Create<RoutedEventArgs>(RightHideShowChanged);
            this.FullScreenCommand = ReactiveCommand.Create<RoutedEventArgs>(FullScreenChanged);

            StartRefreshDataCommand = ReactiveCommand.Create(StartRefreshDataHandler);

            StopRefreshDataCommand = ReactiveCommand.Create(StopRefreshDataHandler);

            CheckedIntelligentDiagnosisCommand = ReactiveCommand.Create<bool>(CheckedIntelligentDiagnosisHandler);

            CheckedF10BoardWidgetCommand = ReactiveCommand.Create<bool>(CheckedF10BoardWidgetHandler);

            CheckedPeriodsCommand = ReactiveCommand.Create(CheckedPeriodsHandler);
        }

        private void SelfStock_SelfStockChanged(object sender, SelfStockChangedEventArgs args)
        {
            if (this.Security != null && !SecurityUtilExtension.IsBadSecurity((this.Security)))
            {
            }
        }

        /// <summary>
        /// Virtual, so a derived page can supply its own children, but it must create all five,
        /// since later members use them unguarded. Both watch-list boxes feed
        /// OnWatchSecurityChanged, so a selection in either list becomes the page's security.
        /// </summary>
        protected virtual void InitViewModels()
        {
            this.SecurityListViewModel = new SecurityListViewModel();
            this.ChartAndCrossLineMaskViewModel = new ChartAndCrossLineMaskViewModel();
            this.InfomationViewModel = new InfomationViewModel();
            // The news panel reports its Hide, Show or None state through MessageChannel, which
            // resizes the news row and may change the full-screen flag.
            this.InfomationViewModel.MessageChannel += InfomationViewModelMessageChannel;

            // The order-book child receives this page instance, unlike the other children.
            this.HandicapViewModel = new HandicapViewModel(this);

            this.ChipsViewModel = new ChipsViewModel();

            this.SecurityListViewModel.OtherWatchListBoxViewModel.SecurityChangedNotifyEvent += OnWatchSecurityChanged;
            this.SecurityListViewModel.SelfWatchListBoxViewModel.SecurityChangedNotifyEvent += OnWatchSecurityChanged;
        }

        private void ShowUserLoginAction()
        {
        }

        private void ShowGusetRegAction()
        {
        }

        /// <summary>开启数据刷新</summary>
        public ReactiveCommand<Unit, Unit> StartRefreshDataCommand { get; private set; }

        /// <summary>停止数据刷新</summary>
        public ReactiveCommand<Unit, Unit> StopRefreshDataCommand { get; private set; }

        /// <summary>智能诊股</summary>
        public ReactiveCommand<bool, Unit> CheckedIntelligentDiagnosisCommand { get; private set; }

        /// <summary>F10界面</summary>
        public ReactiveCommand<bool, Unit> CheckedF10BoardWidgetCommand { get; private set; }

        /// <summary>显示图表界面 （此按钮与<see cref="CheckedIntelligentDiagnosisCommand"/> <see cref="CheckedF10BoardWidgetCommand"/>共存，能起切换作用）</summary>
        public ReactiveCommand<Unit, Unit> CheckedPeriodsCommand { get; private set; }

        /// <summary>
        /// 左侧自选
        /// </summary>
        public SecurityListViewModel SecurityListViewModel { get; private set; }

        /// <summary>
        /// 资讯
        /// </summary>
        public InfomationViewModel InfomationViewModel { get; private set; }

        /// <summary>
        /// K线
        /// </summary>
        public ChartAndCrossLineMaskViewModel ChartAndCrossLineMaskViewModel { get; private set; }

        /// <summary>
        /// 盘口组合
        /// </summary>
        public HandicapViewModel HandicapViewModel { get; protected set; }

        /// <summary>
        /// 筹码
        /// </summary>
        public ChipsViewModel ChipsViewModel { get; private set; }

        public Security Security
        {
            get
            {
                return this.security;
            }
            set
            {
                // A rejected value returns here, so menus, the chips button and
                // SecurityChangeAction all keep reflecting the previous security.
                if (value.IsBad() || value.IsBadSecurity()) return;

                // The steps below run even when the same security is set again, so menus are
                // rebuilt and the callback fires on every accepted assignment.
                this.RaiseAndSetIfChanged(ref this.security, value);

                // The returned task is not awaited, so the menu rebuild runs synchronously only up
                // to its first awaited fetch and completes after the lines below.
                UpdateMenuConfig(value);

                //只有该开关true 且 是支持的股票 筹码按钮才可见
                if (!Singleton<FunctionSwitchHelper>.GetInstance().IsDisplayChips)
                {
                    // The chips button needs both the feature switch and chip support; for
                    // example, switch on with an unsupported security gives false, and switch off
                    // gives false without asking ChipsViewModel.
                    IsVisibleChipsButton = false;
                }
                else
                {
                    IsVisibleChipsButton = this.ChipsViewModel.IsSupportChips(value);
                }
                // External listeners run after the chips button is decided but before the check
                // below may collapse the chips panel.
                SecurityChangeAction?.Invoke(value);

                // This only ever collapses the panel, for OTC funds and foreign markets; any other
                // security leaves IsVisibleChips as it was.
                if (value.IsOtcFund() || value.Market.IsOneOfForeign())
                {
                    IsVisibleChips = false;
                }
            }
        }

        /// <summary>
        /// 证券改变的回调
        /// </summary>
        public Action<Security> SecurityChangeAction { get; set; }

        public Action ShowF10Action { get; set; }

        /// <summary>
        /// 走势菜单状态
        /// </summary>
        public MenuStatus TrendMenuStatus
        {
            get => this.trendMenuStatus;
            set => this.RaiseAndSetIfChanged(ref this.trendMenuStatus, value);
        }

        /// <summary>
        /// K线菜单状态
        /// </summary>
        public MenuStatus KLineMenuStatus
        {
            get => this.kLineMenuStatus;
            set => this.RaiseAndSetIfChanged(ref this.kLineMenuStatus, value);
        }

        public bool IsVisibleChips
        {
            get => _isVisibleChips;
            set
            {
                this.RaiseAndSetIfChanged(ref _isVisibleChips, value);
                // Mirrored into the chips child on every set, even when the value did not change.
                this.ChipsViewModel.DeepVisible = value;
                // Recorded on every set, including the automatic collapse from the Security
                // setter, not only on user clicks.
                PrivotecCbas.Current.SendAction(CbasKeyInput.NoneKey, new CbasMouseInput { Left_value = default(CbasUserInput) }
                                                                , new string[] { "个股", "图表", "K线", "筹码" });
            }
        }

        public bool IsVisibleChipsButton
        {
            get => _isVisibleChipsButton;
            set
            {
                this.RaiseAndSetIfChanged(ref _isVisibleChipsButton, value);
                this.ChipsViewModel.IsVisible = value;
            }
        }

        public bool IsTrendKLineVisible
        {
            get => _isTrendKLineVisbile;
            set
            {
                this.RaiseAndSetIfChanged(ref _isTrendKLineVisbile, value);
            }
        }

        public bool IsChipsVisible
        {
            get => _isChipsVisible;
            set
            {
                this.RaiseAndSetIfChanged(ref _isChipsVisible, value);
            }
        }

        public bool IsNewsVisible
        {
            get => _isNewsVisible;
            set
            {
                this.RaiseAndSetIfChanged(ref _isNewsVisible, value);
            }
        }

        public bool IsF10PageVisible
        {
            get => _isF10PageVisible;
            set
            {
                this.RaiseAndSetIfChanged(ref _isF10PageVisible, value);
            }
        }

        public bool IsF10TagChecked
        {
            get => _isF10TagChecked;
            set
            {
                this.RaiseAndSetIfChanged(ref _isF10TagChecked, value);
            }
        }

        public bool IsIntelligentDiagnosisVisible
        {
            get => _isIntelligentDiagnosisVisible;
            set => this.RaiseAndSetIfChanged(ref _isIntelligentDiagnosisVisible, value);
        }

        #region 菜单选中状态监听

        /// <summary>
        /// The 'ShowGap' entry of the current K-line Tool menu. Its children are the gap-count
        /// options, whose PropertyChanged is wired to GapSelectPropertyChanged by UpdateMenuConfig.
        /// </summary>
        private MenuItemData gapMenuItem;

        /// <summary>
        /// Runs for any property change of a gap child but acts only when that child is selected.
        /// It deselects every sibling, so the options behave like radio buttons, and applies the
        /// chosen count. Deselecting a sibling raises this handler again, but that sibling is no
        /// longer selected, so the call stops at the check.
        /// </summary>
        private void GapSelectPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var item = sender as MenuItemData;
            if (item != null && item.IsSelected)
            {
                this.gapMenuItem.Children.ForEach(t =>
                {
                    if (t != sender)
                    {
                        t.IsSelected = false;
                    }
                    else
                    {
                        UpdateGapDisplay(item);
                        // The recorded path carries the resulting count; for example, gap_3 gives
                        // a segment with 3, while an identity outside gap_1..gap_5 gives 0 and the
                        // hidden segment.
                        PrivotecCbas.Current.SendAction(CbasKeyInput.NoneKey, new CbasMouseInput { Left_value = default(CbasUserInput) }, new string[] { "个股", "图表", "K线", "工具", "缺口显示", ChartAndCrossLineMaskViewModel.GapCount == 0 ? "隐藏" : $"显示{ChartAndCrossLineMaskViewModel.GapCount}个", "打开" });
                    }
                });
            }
        }

        /// <summary>
        /// Maps identities gap_1 to gap_5 to counts 1 to 5; a null item or any other identity sets
        /// 0.
        /// </summary>
        private void UpdateGapDisplay(MenuItemData item)
        {
            switch (item?.Identity)
            {
                case "gap_1":
                    this.ChartAndCrossLineMaskViewModel.GapCount = 1;
                    break;

                case "gap_2":
                    this.ChartAndCrossLineMaskViewModel.GapCount = 2;
                    break;

                case "gap_3":
                    this.ChartAndCrossLineMaskViewModel.GapCount = 3;
                    break;

                case "gap_4":
                    this.ChartAndCrossLineMaskViewModel.GapCount = 4;
                    break;

                case "gap_5":
                    this.ChartAndCrossLineMaskViewModel.GapCount = 5;
                    break;

                default:
                    this.ChartAndCrossLineMaskViewModel.GapCount = 0;
                    break;
            }
        }

        /// <summary>
        /// 简易F10菜单
        /// </summary>
        private MenuItemData simpleF10MenuItem;

        /// <summary>
        /// Incremented by each UpdateMenuConfig call; an older call that resumes after a newer one
        /// began stops without writing its results.
        /// </summary>
        private int menuConfigVersion;

        /// <summary>
        /// async void because it is an event handler, so fetch errors are caught and logged here,
        /// since no caller could observe them. Only a change of IsSelected to true fetches data;
        /// deselecting leaves the last SimpleF10Data in place.
        /// </summary>
        private async void SimpleF10PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            try
            {
                if (e.PropertyName.Equals(nameof(MenuItemData.IsSelected)))
                {
                    if (((MenuItemData)sender).IsSelected)
                    {
                        // Fetches for the page's Security at the moment the item is selected.
                        this.ChartAndCrossLineMaskViewModel.SimpleF10Data = await FetchHelper.FetchSimpleF10Data(Security);
                    }
                }
            }
            catch (Exception e0)
            {
                Privotec.Core.Protocols.Logger.Warning(e0.Message + e0.StackTrace);
            }
        }

        #endregion 菜单选中状态监听

        /// <summary>
        /// Resets the chart pointer index to -1, then passes the selection to the watch list
        /// instead of setting Security directly.
        /// </summary>
        public void OutSideSetWatchSecurity(object sender, Security sec)
        {
            this.ChartAndCrossLineMaskViewModel.PointerIndex = -1;
            this.SecurityListViewModel.SetSelectedSecurity(sender, sec);
        }

        /// <summary>
        /// Only sets the flag; no child refresh starts until the next side-panel hide/show reads
        /// it.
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
        /// Checking hides chart, chips and news and shows diagnosis. Unchecking only hides
        /// diagnosis and does not restore the chart panels; CheckedPeriodsHandler does that.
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
        /// Same pattern as the diagnosis handler for the F10 view; a usage action is recorded only
        /// when it opens.
        /// </summary>
        private void CheckedF10BoardWidgetHandler(bool isChecked)
        {
            if (isChecked)
            {
                IsTrendKLineVisible = false;
                IsChipsVisible = false;
                IsNewsVisible = false;
                IsF10PageVisible = true;
                PrivotecCbas.Current.SendAction(CbasKeyInput.NoneKey, CbasMouseInput.LeftButtonDown, new string[] { "个股", "资料" });
            }
            else
            {
                IsF10PageVisible = false;
            }
        }

        /// <summary>
        /// Restores chart, chips and news. It does not clear the F10 or diagnosis flags; those
        /// change only through their own commands.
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

        #region 行情View的可见性

        public ReactiveCommand<RoutedEventArgs, Unit> LeftHideShowCommand { get; private set; }
        public ReactiveCommand<RoutedEventArgs, Unit> RightHideShowCommand { get; private set; }
        public ReactiveCommand<RoutedEventArgs, Unit> FullScreenCommand { get; private set; }
        public ReactiveCommand<RoutedEventArgs, Unit> F10PageHideShowCommand { get; private set; }

        private bool isLeftBarContentVisible = true;

        /// <summary>
        /// 左侧显示隐藏
        /// </summary>
        public bool IsLeftBarContentVisible
        {
            get => isLeftBarContentVisible;
            set => this.RaiseAndSetIfChanged(ref isLeftBarContentVisible, value);
        }

        private bool isRightBarContentVisible = true;

        /// <summary>
        /// 右侧显示隐藏
        /// </summary>
        public bool IsRightBarContentVisible
        {
            get => isRightBarContentVisible;
            set => this.RaiseAndSetIfChanged(ref isRightBarContentVisible, value);
        }

        /// <summary>
        /// Per-area panel states, keyed by identity; the side helpers write their applied state
        /// back into the matching entry.
        /// </summary>
        private HandicapStateConfig handicapStateConfig;

        /// <summary>
        /// 盘口状态配置
        /// </summary>
        public HandicapStateConfig HandicapStateConfig
        {
            get => handicapStateConfig;
            // Assigning a config applies its stored states at once: the 'WatchListBox' entry
            // drives the left side and 'QuoteDetailLayout' the right. No change notification is
            // raised for the property itself.
            set
            {
                handicapStateConfig = value;
                var item = value?.HandicapStates?.FirstOrDefault(it => it.Identity == "WatchListBox");
                var item2 = value?.HandicapStates?.FirstOrDefault(it => it.Identity == "QuoteDetailLayout");

                if (item != null)
                {
                    // The helper then writes the same State back into the entry just read, so the
                    // stored value does not change.
                    HideOrShowLeftBarContent(item.State);
                }

                if (item2 != null)
                {
                    HideOrShowRightBarContent(item2.State);
                }
            }
        }

        /// <summary>
        /// 250 and 280 are the widths restored on show; the helpers set 0 on hide.
        /// </summary>
        private GridLength leftSideWidth = new GridLength(250);

        /// <summary>
        /// 行情左侧宽度
        /// </summary>
        public GridLength LeftSideWidth
        {
            get => leftSideWidth;
            set => this.RaiseAndSetIfChanged(ref leftSideWidth, value);
        }

        private GridLength rightSideWidth = new GridLength(280);

        /// <summary>
        /// 行情右侧宽度
        /// </summary>
        public GridLength RightSideWidth
        {
            get => rightSideWidth;
            set => this.RaiseAndSetIfChanged(ref rightSideWidth, value);
        }

        /// <summary>
        /// 190 is the expanded news height; the news channel sets 24 pixels on Hide and 0 on None.
        /// </summary>
        private GridLength securityNewsListBoxHeight = new GridLength(190);

        public GridLength SecurityNewsListBoxHeight
        {
            get => securityNewsListBoxHeight;
            set => this.RaiseAndSetIfChanged(ref securityNewsListBoxHeight, value);
        }

        /// <summary>
        /// Resource keys for the toggle icons; each hide swaps the icon, so a hidden left side
        /// shows the right-panel drawing and vice versa.
        /// </summary>
        private string leftIconGeometryKey = "DrawingGroup.LeftPanel";

        public string LeftIconGeometryKey
        {
            get => leftIconGeometryKey;
            set => this.RaiseAndSetIfChanged(ref leftIconGeometryKey, value);
        }

        private string rightIconGeometryKey = "DrawingGroup.RightPanel";

        public string RightIconGeometryKey
        {
            get => rightIconGeometryKey;
            set => this.RaiseAndSetIfChanged(ref rightIconGeometryKey, value);
        }

        private string fullScreenIconGeometryKey = "DrawingGroup.FullScreenOpen";

        public string FullScreenIconGeometryKey
        {
            get => fullScreenIconGeometryKey;
            set => this.RaiseAndSetIfChanged(ref fullScreenIconGeometryKey, value);
        }

        /// <summary>
        /// 行情左侧可见值该变的回调
        /// </summary>
        private void LeftHideShowChanged(RoutedEventArgs args)
        {
            // Direction comes from the current flag: visible leads to Hide and hidden to Show, and
            // the matching close or open action is recorded before it is applied.
            EnumShowOrHide value;

            if (IsLeftBarContentVisible)
            {
                value = EnumShowOrHide.Hide;
                PrivotecCbas.Current.SendAction(CbasKeyInput.NoneKey, new CbasMouseInput { Right_value = default(CbasUserInput) }
                                                                , new string[] { "个股", "图表", "左侧列表", "关闭" });
            }
            else
            {
                value = EnumShowOrHide.Show;
                PrivotecCbas.Current.SendAction(CbasKeyInput.NoneKey, new CbasMouseInput { Right_value = default(CbasUserInput) }
                                                                , new string[] { "个股", "图表", "左侧列表", "打开" });
            }

            HideOrShowLeftBarContent(value);
        }

        private void RightHideShowChanged(RoutedEventArgs args)
        {
            // Mirror of the left toggle for the order-book side.
            EnumShowOrHide value;

            if (IsRightBarContentVisible)
            {
                value = EnumShowOrHide.Hide;
                PrivotecCbas.Current.SendAction(CbasKeyInput.NoneKey, new CbasMouseInput { Right_value = default(CbasUserInput) }
                                                                , new string[] { "个股", "图表", "右侧盘口", "关闭" });
            }
            else
            {
                value = EnumShowOrHide.Show;
                PrivotecCbas.Current.SendAction(CbasKeyInput.NoneKey, new CbasMouseInput { Right_value = default(CbasUserInput) }
                                                                , new string[] { "个股", "图表", "右侧盘口", "打开" });
            }

            HideOrShowRightBarContent(value);
        }

        /// <summary>
        /// 全屏或不全屏
        /// </summary>
        /// <param name="args"></param>
        private void FullScreenChanged(RoutedEventArgs args)
        {
            // When isFullScreenVisible is true the panels are collapsed, so the toggle shows all
            // three areas; otherwise it hides the left side, the right side and the news.
            EnumShowOrHide value;

            if (isFullScreenVisible)
            {
                value = EnumShowOrHide.Show;
                PrivotecCbas.Current.SendAction(CbasKeyInput.NoneKey, new CbasMouseInput { Right_value = default(CbasUserInput) }
                                                                , new string[] { "个股", "图表", "全屏", "关闭" });
            }
            else
            {
                value = EnumShowOrHide.Hide;
                PrivotecCbas.Current.SendAction(CbasKeyInput.NoneKey, new CbasMouseInput { Right_value = default(CbasUserInput) }
                                                                , new string[] { "个股", "图表", "全屏", "打开" });
            }

            HideOrShowLeftBarContent(value);
            HideOrShowRightBarContent(value);
            this.InfomationViewModel.HideOrShowNewsInfoContent(value);
            // Recorded after the layout change in both directions.
            PrivotecCbas.Current.SendShow(new string[] { "个股", "图表", "全屏" });
        }

        /// <summary>
        /// 左侧是否应该显示或隐藏
        /// </summary>
        /// <param name="value"></param>
        private void HideOrShowLeftBarContent(EnumShowOrHide value)
        {
            // Single place that applies a left-side state. The flag, width, icon, full-screen
            // flag, watch-list refresh and stored config entry all change together, so callers
            // should go through here rather than set IsLeftBarContentVisible alone.
            switch (value)
            {
                case EnumShowOrHide.Hide:
                    IsLeftBarContentVisible = false; // 左侧
                    LeftSideWidth = new GridLength(0);
                    LeftIconGeometryKey = "DrawingGroup.RightPanel";
                    // Full-screen state is entered only when this hide leaves the right side and
                    // the news tab content hidden too. The show branch leaves it only when all
                    // three are visible. For example, showing just the left side from full screen
                    // keeps the flag true, so the next toggle shows everything.
                    if (!IsRightBarContentVisible && !this.InfomationViewModel.IsPrivotecTabControlContentVisible)
                    {
                        HideOrShowFullScreenContent(false);
                    }

                    // Watch-list refresh follows visibility only while the page is showing.
                    if (isShowing)
                    {
                        this.SecurityListViewModel.StopRefreshData();
                    }

                    break;

                case EnumShowOrHide.Show:
                // Default is treated as Show, so a config entry holding Default restores the
                // panel.
                case EnumShowOrHide.Default:
                    IsLeftBarContentVisible = true; // 左侧
                    LeftSideWidth = new GridLength(250);
                    LeftIconGeometryKey = "DrawingGroup.LeftPanel";
                    if (IsRightBarContentVisible && this.InfomationViewModel.IsPrivotecTabControlContentVisible)
                    {
                        HideOrShowFullScreenContent(true);
                    }

                    if (isShowing)
                    {
                        this.SecurityListViewModel.StartRefreshData();
                    }

                    break;
            }

            /*  统一写法 在此处一起赋值*/
            var item = HandicapStateConfig?.HandicapStates?.FirstOrDefault(item => item.Identity == "WatchListBox");
            // Written even when unchanged, so the config always holds the last state applied here.
            if (item != null)
            {
                item.State = value;
            }
        }

        /// <summary>
        /// 右侧是否应该显示或隐藏
        /// </summary>
        /// <param name="value"></param>
        public void HideOrShowRightBarContent(EnumShowOrHide value)
        {
            // Mirror of the left helper for the order-book side, starting or stopping
            // HandicapViewModel refresh; it is public, so other code can collapse or restore this
            // side.
            switch (value)
            {
                case EnumShowOrHide.Hide:
                    IsRightBarContentVisible = false; //右侧
                    RightSideWidth = new GridLength(0);
                    RightIconGeometryKey = "DrawingGroup.LeftPanel";
                    if (!IsLeftBarContentVisible && !this.InfomationViewModel.IsPrivotecTabControlContentVisible)
                    {
                        HideOrShowFullScreenContent(false);
                    }

                    if (isShowing)
                    {
                        this.HandicapViewModel.StopRefreshData();
                    }

                    break;

                case EnumShowOrHide.Show:
                case EnumShowOrHide.Default:
                    IsRightBarContentVisible = true; // 右侧
                    RightSideWidth = new GridLength(280);
                    RightIconGeometryKey = "DrawingGroup.RightPanel";
                    if (IsLeftBarContentVisible && this.InfomationViewModel.IsPrivotecTabControlContentVisible)
                    {
                        HideOrShowFullScreenContent(true);
                    }

                    if (isShowing)
                    {
                        this.HandicapViewModel.StartRefreshData();
                    }

                    break;
            }

            /*  统一写法 在此处一起赋值*/
            var item = HandicapStateConfig?.HandicapStates?.FirstOrDefault(item => item.Identity == "QuoteDetailLayout");
            if (item != null)
            {
                item.State = value;
            }
        }

        /// <summary>
        /// 资讯 显示或隐藏
        /// </summary>
        private void InfomationViewModelMessageChannel(EnumShowOrHide value)
        {
            // Hide keeps a 24-pixel row and enters full-screen state when both sides are already
            // hidden. Show restores 190 and leaves full-screen state only when both sides are
            // visible. None removes the row and never changes the flag. Default matches no case
            // and does nothing.
            switch (value)
            {
                case EnumShowOrHide.Hide:
                    SecurityNewsListBoxHeight = new GridLength(24, GridUnitType.Pixel);
                    if (!IsLeftBarContentVisible && !IsRightBarContentVisible)
                    {
                        HideOrShowFullScreenContent(false);
                    }

                    break;

                case EnumShowOrHide.Show:
                    SecurityNewsListBoxHeight = new GridLength(190);

                    if (IsLeftBarContentVisible && IsRightBarContentVisible)
                    {
                        HideOrShowFullScreenContent(true);
                    }

                    break;

                case EnumShowOrHide.None:
                    SecurityNewsListBoxHeight = new GridLength(0, GridUnitType.Pixel);
                    break;
            }
        }

        /// <summary>
        /// True means the panels are collapsed and the button offers to restore them;
        /// HideOrShowFullScreenContent(true) clears it and (false) sets it.
        /// </summary>
        private bool isFullScreenVisible = false;

        /// <summary>
        /// 全屏与非全屏 固定切换到全屏
        /// </summary>
        private void HideOrShowFullScreenContent(bool isFullScreen)
        {
            // Only flips the flag and the icon key; no panel changes here.
            if (isFullScreen)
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

        #endregion 行情View的可见性

        #region 属性

        private IndicatorConfig indicators;

        /// <summary>
        /// 指标配置
        /// </summary>
        public IndicatorConfig Indicators
        {
            get => indicators;
            // Hands the config to the chart and copies its periods into QuotePeriods. Only
            // QuotePeriods raises a notification; Indicators itself does not.
            set
            {
                this.indicators = value;
                this.ChartAndCrossLineMaskViewModel.Indicators = value;
                this.QuotePeriods = value.IndicatorPeriods;
            }
        }

        /// <summary>
        /// 周期
        /// </summary>
        private Period period = Periods.trend;

        public Period Period
        {
            get => period;
            set
            {
                // Forwards to the chart only on a real change, so setting the same period again
                // does no chart work.
                if (this.period != value)
                {
                    this.RaiseAndSetIfChanged(ref this.period, value);
                    this.ChartAndCrossLineMaskViewModel.Period = value;
                }
            }
        }

        private List<IndicatorPeriod> quotePeriods;

        /// <summary>
        /// 周期
        /// </summary>
        public List<IndicatorPeriod> QuotePeriods
        {
            get => quotePeriods;
            set => this.RaiseAndSetIfChanged(ref quotePeriods, value);
        }

        private object _securityNewsListBoxAPIObject = default;

        public object SecurityNewsListBoxAPIObject
        {
            get => _securityNewsListBoxAPIObject;
            set => this.RaiseAndSetIfChanged(ref _securityNewsListBoxAPIObject, value);
        }

        /// <summary>
        /// Starts with the page API object so the F10 widget has it from construction; the news
        /// object starts as default and must be assigned before use.
        /// </summary>
        private object _f10WidgetAPIObject = PageAPI.PageApiObject.GetObject();

        public object F10WidgetAPIObject
        {
            get => _f10WidgetAPIObject;
            set => this.RaiseAndSetIfChanged(ref _f10WidgetAPIObject, value);
        }


        #endregion 属性

        public void TabItemHotKey(object sender, HotKeyEventArgs keyEventArgs)
        {
            // Enter and F5 both run the keyboard period-navigation action with true. F10 only sets
            // IsF10TagChecked and records an action; it does not call CheckedF10BoardWidgetHandler
            // here.
            switch (keyEventArgs.Key)
            {
                case Avalonia.Input.Key.Enter:
                case Avalonia.Input.Key.F5:
                    MainController.Instance.MainViewModel.ElfKeyBoardViewModel.QuotePanelPeroidNavigateAction?.Invoke(true);
                    break;

                case Avalonia.Input.Key.F10:
                    IsF10TagChecked = true;
                    PrivotecCbas.Current.SendAction(CbasKeyInput.NoneKey, CbasMouseInput.LeftButtonDown, new string[] { "个股", "F10资料" });
                    break;

                case Avalonia.Input.Key.Insert:
                    // Insert acts only when the button shows the label DeleteOrAddWatchSecurity
                    // sets after a removal, and Delete only on the label set after an add, so each
                    // key works in one direction; both are skipped on macOS.
                    if (!HandicapViewModel.SecurityInfo.DeleteOrAddWatchText.Equals("加自选"))
                        return;
                    if (!CefNet.PlatformInfo.IsMacOS)              //不是mac平台
                        DeleteOrAddWatchSecurity(Security);
                    break;

                case Avalonia.Input.Key.Delete:
                    if (!HandicapViewModel.SecurityInfo.DeleteOrAddWatchText.Equals("删自选"))
                        return;
                    if (!CefNet.PlatformInfo.IsMacOS)              //不是mac平台
                        DeleteOrAddWatchSecurity(Security);
                    break;

                case Avalonia.Input.Key.W:
                    //全屏
                    if (keyEventArgs.KeyModifiers.Equals(Avalonia.Input.KeyModifiers.Control))
                    {
                        FullScreenChanged(default);
                        return;
                    }
                    break;
                default: break;
            }
        }

        /// <summary>
        /// 添加或删除自选
        /// </summary>
        /// <param name="sec"></param>
        public void DeleteOrAddWatchSecurity(Security sec)
        {
            Privotec.Core.Protocols.Logger.Info("STARTDeleteOrAddWatchSecurity");
            // A null security logs the start line but returns before the end line.
            if (sec == null)
                return;

            try
            {
                if (MainController.Instance.SelfStock.CurrentSecuities.Contains(sec))
                {
                    MainController.Instance.SelfStock.Remove(sec);
                    this.HandicapViewModel.SecurityInfo.DeleteOrAddWatchText = "加自选";
                }
                else
                {
                    MainController.Instance.AddStock(sec);
                    this.HandicapViewModel.SecurityInfo.DeleteOrAddWatchText = "删自选";
                }
            }
            catch (Exception e)
            {
                Privotec.Core.Protocols.Logger.Error(e.Message + " " + e.StackTrace);
            }
            Privotec.Core.Protocols.Logger.Info("ENDDeleteOrAddWatchSecurity");
        }

        private void OnWatchSecurityChanged(object sender, Privotec.Core.Security sec)
        {
            // The page is set first, so its setter rebuilds menus and checks chip support before
            // the chips child receives the security.
            if (this.Security != sec)
            {
                this.Security = sec;
            }

            // Each child is compared and set on its own, so the children are updated even when the
            // page setter rejected sec as bad.
            if (this.ChartAndCrossLineMaskViewModel.Security != sec)
            {
                this.ChartAndCrossLineMaskViewModel.Security = sec;
            }

            if (this.InfomationViewModel.Security != sec)
            {
                this.InfomationViewModel.Security = sec;
            }

            if (this.HandicapViewModel.Security != sec)
            {
                this.HandicapViewModel.Security = sec;
            }

            if (this.ChipsViewModel.Security != sec)
            {
                this.ChipsViewModel.Security = sec;
            }
        }

        /// <summary>
        /// 表示根据证券更新 走势 K线 菜单配置
        /// </summary>
        /// <param name="security"></param>
        /// <returns></returns>
        private async Task UpdateMenuConfig(Security security)
        {
            var version = ++this.menuConfigVersion;
            // 走势菜单
            this.TrendMenuStatus = null;
            var trendMenuConfig = this.ChartAndCrossLineMaskViewModel.TrendMenuConfig;
            // Menus are looked up by the market's string form; a market with no config leaves
            // TrendMenuStatus null and clears the simple F10 data.
            var menuStatus = trendMenuConfig?.GetMarketConfig(security!.Market.ToString());

            if (menuStatus != null && menuStatus.Menus != null)
            {
                var toolMenu = menuStatus.Menus.FirstOrDefault(t => t.Identity.Equals("Tool"));
                if (toolMenu != null && toolMenu.MenuItems != null)
                {
                    var simpleF10 = toolMenu.MenuItems.FirstOrDefault(t => t.Identity.Equals("SimpleF10"));
                    if (simpleF10 != null)
                    {
                        // The simple F10 entry shows only for Shanghai/Shenzhen A shares and
                        // Markets.StockOff. The Tool menu then stays visible only while at least
                        // one of its items is visible, so another market hides the whole menu if
                        // SimpleF10 was its only visible item.
                        if (security!.Market.IsOneOfShanghaiShenzhenStockA() ||
                            security.Market == Markets.StockOff)
                        {
                            simpleF10.MenuItemIsVisible = true;
                        }
                        else
                        {
                            simpleF10.MenuItemIsVisible = false;
                        }

                        if (toolMenu.MenuItems.Any(item => item.MenuItemIsVisible == true))
                        {
                            toolMenu.MenuIsVisible = true;
                        }
                        else
                        {
                            toolMenu.MenuIsVisible = false;
                        }
                    }
                }
            }

            this.TrendMenuStatus = menuStatus;

            // The handler moves from the previous simple F10 item to the new one, so selecting the
            // old market's item no longer fetches data.
            if (this.trendMenuStatus != null)
            {
                if (this.simpleF10MenuItem != null)
                {
                    this.simpleF10MenuItem.PropertyChanged -= SimpleF10PropertyChanged;
                }
                this.simpleF10MenuItem = this.trendMenuStatus.Menus
                                            .FirstOrDefault(t => t.Identity.Equals("Tool"))?.MenuItems
                                            .FirstOrDefault(t => t.Identity.Equals("SimpleF10"));

                if (this.simpleF10MenuItem != null)
                {
                    this.simpleF10MenuItem.PropertyChanged += SimpleF10PropertyChanged;

                    // An item that is already selected fetches data for the new security right
                    // away; otherwise the chart's previous data is cleared.
                    if (this.simpleF10MenuItem.IsSelected)
                    {
                        try
                        {
                            var data = await FetchHelper.FetchSimpleF10Data(security);
                            if (version == this.menuConfigVersion)
                            {
                                this.ChartAndCrossLineMaskViewModel.SimpleF10Data = data;
                            }
                        }
                        catch (Exception e0)
                        {
                            Privotec.Core.Protocols.Logger.Warning(e0.Message + e0.StackTrace);
                        }

                        if (version != this.menuConfigVersion)
                        {
                            return;
                        }
                    }
                    else
                    {
                        this.ChartAndCrossLineMaskViewModel.SimpleF10Data = null;
                    }
                }
            }
            else
            {
                this.ChartAndCrossLineMaskViewModel.SimpleF10Data = null;
            }

            // K线菜单
            this.KLineMenuStatus = this.ChartAndCrossLineMaskViewModel.KLineMenuConfig?.GetMarketConfig(security!.Market.ToString());
            if (this.KLineMenuStatus != null)
            {
                // Gap children are rewired the same way: old children lose the handler and new
                // ones gain it. A child that is already selected applies its count immediately,
                // without recording a usage action.
                if (this.gapMenuItem != null && this.gapMenuItem.IsHaveChildren)
                {
                    foreach (var child in this.gapMenuItem.Children)
                    {
                        child.PropertyChanged -= GapSelectPropertyChanged;
                    }
                }

                this.gapMenuItem = this.KLineMenuStatus.Menus.FirstOrDefault(t => t.Identity.Equals("Tool"))
                    ?.MenuItems.FirstOrDefault(t => t.Identity.Equals("ShowGap"));
                if (this.gapMenuItem != null && this.gapMenuItem.IsHaveChildren)
                {
                    this.gapMenuItem.Children.ForEach(t =>
                    {
                        t.PropertyChanged += GapSelectPropertyChanged;
                        if (t.IsSelected)
                        {
                            UpdateGapDisplay(t);
                        }
                    });
                }
            }
        }
    }
}
