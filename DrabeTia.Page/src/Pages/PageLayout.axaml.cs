/*
 * Wires the quote page's markup controls (chart panel, period bar, F10 board, diagnosis widget) to
 * the shared main view model and routes user input into period and chart changes. Double-taps, F8,
 * period-bar selections and keyboard navigation all end in SwitchPeroid. SwitchPeroid toggles
 * which of the first two chart slots is visible, sets the view model period and reports the action
 * through PrivotecCbas. Arrow keys on the chart panel zoom the K-line or move the cross line, and
 * security changes are pushed to the period bar and widgets. A page-info change reloads components
 * through the IsSupportLoad filter and rebuilds the finance and important-data strategies.
 */
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Interactivity;
using DrabeTia.UI.Avalonia.Controls;
using DrabeTia.Util;
using System;
using System.Linq;
using Privotec.Cbas;
using Privotec.Core;
using Privotec.Core.Protocols;
using Privotec.Sdk;

using DrabeTia.Page.Controller;
using DrabeTia.Page.Helpers;
using DrabeTia.Glue;
using DrabeTia.Widgets;
using SecurityKLineChart = DrabeTia.Widgets.SecurityKLineChart;
using ReactiveUI;
using System.Reactive.Linq;
using Avalonia;
using DrabeTia.UI.Avalonia.Input;

namespace DrabeTia.Page.Pages
{
    public partial class PageLayout : BaseLayout, IPrivotecLayout, IHotKey
    {
        /// <summary>
        /// Children are addressed by position as laid out in the markup: 0 is the trend slot, 1 the
        /// K-line slot, 2 the cross-line mask and 3 the draw-layer mask, so reordering them in the
        /// markup breaks period switching.
        /// </summary>
        private Grid _chartPanel;
        private PrivotecPeriodsPanel _pnlPeriods;
        private F10BoardWidget _f10BoardWidget;
        private IntelligentDiagnosisWidget _intelligentDiagnosisWidget;

    

        public static readonly StyledProperty<System.Windows.Input.ICommand> ChartMouseMovedProperty =
            AvaloniaProperty.Register<PageLayout, System.Windows.Input.ICommand>(nameof(ChartMouseMoved));
        public System.Windows.Input.ICommand ChartMouseMoved
        {
            get { return GetValue(ChartMouseMovedProperty); }
            set { SetValue(ChartMouseMovedProperty, value); }
        }

        /// <summary>
        /// Read through the UserConfig singleton on every access, so it always reflects the current
        /// configuration object.
        /// </summary>
        private SecurityPageInfoConfig PageConfig => UserConfig.Instance.SecurityPageInfoConfig;
        public ReactiveUI.ReactiveCommand<Period, System.Reactive.Unit> SwitchPeriodCommand { get; private set; }

        public PageLayout()
        {
            InitializeComponent(true);
            // Starts with the rest page's components from configuration, before any page info has
            // been assigned.
            Components = PageConfig.GetRestPage().Components;

            _chartPanel = this.FindControl<Grid>("ChartPanel");

            _pnlPeriods = this.FindControl<PrivotecPeriodsPanel>("pnlPeriods");
            _f10BoardWidget = this.FindControl<F10BoardWidget>("F10BorderWidget");
            _f10BoardWidget.OnCefInput = DrabeTia.Page.Controller.MainController.Instance.MainViewModel.ElfKeyBoardViewModel.OnCefInput;
            _intelligentDiagnosisWidget = this.FindControl<IntelligentDiagnosisWidget>("IntelligentDiagnosisWidget");
            // Every period-bar selection goes through this command, so it gets the same null and
            // same-period guards as the other entry points.
            SwitchPeriodCommand = ReactiveUI.ReactiveCommand.Create<Period>((args) => SwitchPeroid(args));
            _pnlPeriods.OnSelectionsChanged = SwitchPeriodCommand;

            DrabeTia.Page.Controller.MainController.Instance.MainViewModel.ElfKeyBoardViewModel.QuotePanelPeroidNavigateAction += PeroidNavigate;
            DrabeTia.Page.Controller.MainController.Instance.MainViewModel.QuoteViewModel.SecurityChangeAction += SecurityChange;
            _chartPanel.DoubleTapped += DoubleTappedCommand;
            // Registered with handledEventsToo set to true, so arrow keys still arrive when a
            // child chart has already marked the event handled.
            _chartPanel.AddHandler(InputElement.KeyDownEvent, KeyDownHandler, RoutingStrategies.Bubble, true);
            _chartPanel.PointerEntered += ChartPanel_PointerEnter;
            _chartPanel.PointerExited += ChartPanel_PointerLeave;
            // Hiding the chart for the F10 or diagnosis page drops the keyboard focus it held; the
            // quote tab takes it back, so the hot keys and the elf keep working.
            _chartPanel.PropertyChanged += (_, e) => { if (e.Property == IsVisibleProperty && !_chartPanel.IsVisible && TopLevel.GetTopLevel(this)?.FocusManager?.GetFocusedElement() == null) Avalonia.LogicalTree.LogicalExtensions.FindLogicalAncestorOfType<TabItem>(this)?.Focus(); };
            this.RegisterControlHotKey(Key.F8, KeyF8HotKeyHandle);
        }

        private void ChartPanel_PointerLeave(object sender, PointerEventArgs e)
        {
            // PointerUpdateKind.Other means no button changed state on this event, so only plain
            // hover entries and exits toggle the floating window.
            if (e.GetCurrentPoint(this).Properties.PointerUpdateKind == PointerUpdateKind.Other)
            {
                DrabeTia.Page.Controller.MainController.Instance.MainViewModel.QuoteViewModel.ChartAndCrossLineMaskViewModel.FloatWindowVisible = false;
            }
        }

        private void ChartPanel_PointerEnter(object sender, PointerEventArgs e)
        {
            if (e.GetCurrentPoint(this).Properties.PointerUpdateKind == PointerUpdateKind.Other)
            {
                DrabeTia.Page.Controller.MainController.Instance.MainViewModel.QuoteViewModel.ChartAndCrossLineMaskViewModel.FloatWindowVisible = true;
            }
        }



        void KeyDownHandler(object sender, KeyEventArgs args)
        {
            // Any modifier (Shift, Ctrl and so on) makes the whole handler ignore the key.
            if (args.KeyModifiers == KeyModifiers.None)
            {
                if (args.Key == Key.Down)
                {
                    DrabeTia.Page.Controller.MainController.Instance.MainViewModel.QuoteViewModel.ChartAndCrossLineMaskViewModel.HandleKLineOperation("ReduceKLine", true);
                    PrivotecCbas.Current.SendAction(new CbasKeyInput() { Key_value = (int)Key.Down },
             CbasMouseInput.NoneMouse,
                 new string[] { "键盘下键", "K线缩小" });
                }
                else if (args.Key == Key.Up)
                {
                    DrabeTia.Page.Controller.MainController.Instance.MainViewModel.QuoteViewModel.ChartAndCrossLineMaskViewModel.HandleKLineOperation("EnlargeKLine",true);
                    PrivotecCbas.Current.SendAction(new CbasKeyInput() { Key_value = (int)Key.Up },
                     CbasMouseInput.NoneMouse,
                         new string[] { "键盘上键", "K线放大" });
                }

				// Left and Right move the cross line one bar at a time (+1 or -1) through
				// RefreshWithoutLagging.ExecuteLatest rather than calling the move directly.
				if (args.Key == Key.Right)
				{
					RefreshWithoutLagging.ExecuteLatest<int>(i => DrabeTia.Page.Controller.MainController.Instance.MainViewModel.QuoteViewModel.ChartAndCrossLineMaskViewModel.CrossLineHorizontalMove(i), 1, 32);
				}
				else if (args.Key == Key.Left)
				{
					RefreshWithoutLagging.ExecuteLatest<int>(i => DrabeTia.Page.Controller.MainController.Instance.MainViewModel.QuoteViewModel.ChartAndCrossLineMaskViewModel.CrossLineHorizontalMove(i), -1, 32);

				}
			}
        }

        public void DoubleTappedCommand(object? sender, TappedEventArgs args)
        {
         
            // A double-tap passes false, so on a non-trend chart it never jumps to the trend view.
            PeroidNavigate(false);
        }

        /// <summary>
        /// Toggles between views: from the visible trend chart it goes to the day K-line. From a
        /// K-line it goes to trend only when isELFSkip is true; otherwise, on the day period, it
        /// opens the history trend window at the bar under the cross line.
        /// </summary>
        private void PeroidNavigate(bool isELFSkip=false)
        {
           
            // Slot 0 is the trend chart, so its visibility tells whether the trend view is
            // showing.
            if (_chartPanel.Children[0].IsVisible)
            {
                SwitchPeroid(Periods.day);
            }
            else
            {
				//跳转分时的时候不触发双击事件  避免双击最顶端数据时跳转历史分时
				if (isELFSkip)
				{
					SwitchPeroid(Periods.trend);
					return;
				}
				if (DrabeTia.Page.Controller.MainController.Instance.MainViewModel.QuoteViewModel.Period == Periods.day)
                {
                    var viewModel = DrabeTia.Page.Controller.MainController.Instance.MainViewModel.QuoteViewModel.ChartAndCrossLineMaskViewModel;
                    if (viewModel != null)
                    {
                        TrendCallBackHelper.Instance.DoShowHistoryTrendWindow(Security, viewModel.CurrentKLineTime, viewModel.AllKLineTime);
                    }
                    
                }
            }
        }

        private void SecurityChange(Security security)
        {
            // Members are null-conditional so a control missing from the markup does not stop the
            // others from updating.
            Logger.Info($"SecurityChange:security={security}", true);
            _pnlPeriods?.SetSecurity(security);
            _f10BoardWidget?.SetSecurity(security);
            _intelligentDiagnosisWidget?.SetSecurity(security);
        }

        public void KeyF8HotKeyHandle(object sender, HotKeyEventArgs e)
        {
            // F8 does nothing while the trend period is active.
            if (DrabeTia.Page.Controller.MainController.Instance.MainViewModel.QuoteViewModel.Period == Periods.trend)
            {
                return;
            }

            Period targetPeriod = null;
     
            Period current = DrabeTia.Page.Controller.MainController.Instance.MainViewModel.QuoteViewModel.Period;
            // Only periods flagged Show are cycled, in main-chart order.
            var qousePeriods = DrabeTia.Page.Controller.MainController.Instance.MainViewModel.QuoteViewModel.QuotePeriods
                .Where(item => item.Show)
                .Select(item => item.Period).OrderBy(p => p.GetOrderIdInMainChart()).ToList();
            var allCount = qousePeriods.Count;
            int currentIndex = qousePeriods.IndexOf(current);
            // Advances one step and wraps to the second entry, skipping the first. With visible
            // periods [A, B, C, D], current C goes to D, and current D goes to B. A current period
            // not in the list gives index -1, so the target is A.
            if (currentIndex < allCount - 1)
            {
                targetPeriod = qousePeriods[currentIndex + 1];
            }
            else
            {
                targetPeriod = qousePeriods[1];
            }
            // In full mode the switch is immediate. Otherwise the matching item is selected in the
            // panel instead, and if neither PeriodsAll nor PeriodsShow holds the target, nothing
            // happens.
            if (this._pnlPeriods.Mode.Equals(SizeMode.Full))
            {
                SwitchPeroid(targetPeriod);
            }
            else
            {
                var item = this._pnlPeriods.PeriodsAll.FirstOrDefault(item => item.Period == targetPeriod);
                if (item == null)
                {
                    item = this._pnlPeriods.PeriodsShow.FirstOrDefault(item => item.Period == targetPeriod);
                }
                if (item == null)
                {
                    return;
                }
                
                this._pnlPeriods.SetLstItemsSelectedItem(item);
            }
        }

        private void SwitchPeroid(Period period)
        {
            if (null == period)
                return;
            // Runs before the same-period check, but it only reports when the trend/K-line type
            // changes, so selecting the current period again sends nothing.
            SendCbas(DrabeTia.Page.Controller.MainController.Instance.MainViewModel.QuoteViewModel.Period, period);
       
            if (DrabeTia.Page.Controller.MainController.Instance.MainViewModel.QuoteViewModel.Period == period)
                return;
            PrivotecCbas.Current.SendAction(CbasKeyInput.NoneKey,
                new CbasMouseInput() { Left_value = CbasUserInput.Single},
                    new string[] { "周期", $"{period}打开"});
            // Only one of the trend and K-line slots is visible at a time; the mask slots are left
            // untouched.
            _chartPanel.Children[0].IsVisible = period.IsTrendPeriod();
            _chartPanel.Children[1].IsVisible = period.IsKLinePeriod();
            DrabeTia.Page.Controller.MainController.Instance.MainViewModel.QuoteViewModel.Period = period;
            if (period.IsKLinePeriod())
            {
                // Focus moves to the chart panel so KeyDownHandler receives arrow keys for zooming
                // and cross-line moves.
                _chartPanel.Focus(NavigationMethod.Unspecified);
                ((_chartPanel.Children[1] as Decorator).Child as SecurityKLineChart)
                    .Period = period.ToString();
            }
            else
            {
                // Trend view has no drag-move, so the cursor and drag state are reset when leaving
                // the K-line view.
                Cursor = Cursors.Arrow;
                DrabeTia.Page.Controller.MainController.Instance.MainViewModel.QuoteViewModel.ChartAndCrossLineMaskViewModel.IsDragMove = false;
            }
        }

        /// <summary>
        /// The bound security (also the one shown when the page is first built) picks the page of
        /// its market; the widgets inherit it (OnPageInfoChanged).
        /// </summary>
        protected override void OnSecurityChanged(AvaloniaPropertyChangedEventArgs args)
        {
            base.OnSecurityChanged(args);
            if (args.NewValue is Security security)
                PageInfo = PageConfig.GetPageForMarket(security.Market.ToString());
        }

        protected override void OnPageInfoChanged(AvaloniaPropertyChangedEventArgs args)
        {
            base.OnPageInfoChanged(args);
            SecurityPageInfo newValue = args.NewValue as SecurityPageInfo;
            SecurityPageInfo oldValue = args.OldValue as SecurityPageInfo;
            // Components are reloaded only when the page info object itself changes. JudgeLoadFunc
            // is assigned before Components so the new components are filtered by login state.
            if (!ReferenceEquals(newValue, oldValue))
            {
                PrivotecCbas.Current.SendShow(new string[]{PageInfo.Description , DrabeTia.Page.Controller.MainController.Instance.MainViewModel.QuoteViewModel.ChartAndCrossLineMaskViewModel.Period.IsKLinePeriod() ? "K线" : "分时"});

                JudgeLoadFunc = IsSupportLoad;
                this.Components = newValue.Components;
            }

            // The strategies are rebuilt on every call, even when the page info object is
            // unchanged. The quote view model is the controller's, as elsewhere in this class: a
            // security chosen before the quote page was first shown arrives while the layout has
            // no DataContext yet.
            var vm = DrabeTia.Page.Controller.MainController.Instance.MainViewModel.QuoteViewModel;

            vm.HandicapViewModel.FinancePanel.FinanceStrategy = DrabeTia.Page.Strategy.StrategyFactory.CreateFinanceDataStrategy(args.NewValue as SecurityPageInfo);
            vm.HandicapViewModel.WatchBoard.ImportantDataStrategy = DrabeTia.Page.Strategy.StrategyFactory.CreateImportantDataStrategy(args.NewValue as SecurityPageInfo);        
        }

        /// <summary>
        /// A negative period Id counts as trend (0), any other Id as K-line (1). Switching from an
        /// Id of -1 to 5 sends the page description with the old type's label.
        /// </summary>
        private void SendCbas(Period oldPeriod, Period newPeriod)
        {
            int oldType = oldPeriod.Id() < 0 ? 0 : 1;
            int newType = newPeriod.Id() < 0 ? 0 : 1;
            if (oldType != newType && PageInfo != null)
                PrivotecCbas.Current.SendShow(new string[] {PageInfo.Description ,oldType==1?"K线":"分时"});
        }

        /// <summary>
        /// HideStatus is treated as flags: Show always loads, LoginOnly loads only for non-guests,
        /// VisitOnly only for guests. With both flags set, the result is false for every user,
        /// because the second check runs only while show is still true.
        /// </summary>
        private bool IsSupportLoad(HideStatus status)
        {
            bool show = true;
            if (status != HideStatus.Show)
            {
                if ((status & HideStatus.LoginOnly) == HideStatus.LoginOnly && show)
                {
                    show = !Privotec.Core.DataCenter.Current.UserToken.IsGuest;
                }
                if ((status & HideStatus.VisitOnly) == HideStatus.VisitOnly && show)
                {
                    show = Privotec.Core.DataCenter.Current.UserToken.IsGuest;
                }
            }
            return show;
        }
    }
}
