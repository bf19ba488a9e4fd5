/*
 * Hosts the quote page, which holds a chart grid with a trend chart and a K-line chart, a periods
 * panel, and F10 and diagnosis widgets, all tied to view models on the MainController singleton.
 * Period changes come from the panel via SwitchPeriodCommand, the ElfKeyBoardViewModel navigate
 * action, double-taps and F8. Each one ends in SwitchPeroid, which swaps the visible chart and
 * stores the period in QuoteViewModel. Arrow keys zoom the K-line or move the cross line. A new
 * page info reloads the components and rebuilds the finance strategy and the important-data
 * strategy.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Threading;
using Avalonia.Markup.Xaml;
using Privotec.Cbas;
using Privotec.Core;
using Privotec.Sdk;
using Privotec.Util;
using DrabeTia.Glue;
using DrabeTia.Page.Controller;
using DrabeTia.Page.Helpers;
using DrabeTia.Page.Strategy;
using DrabeTia.Page.ViewModels;
using DrabeTia.UI.Avalonia.Input;
using DrabeTia.UI.Avalonia.Util;
using DrabeTia.Util;
using DrabeTia.Widgets;
using ReactiveUI;
using System;
using System.Linq;
using System.Reactive;
using System.Windows.Input;

namespace DrabeTia.Page.Pages
{
    public class PageLayout : BaseLayout, IPrivotecLayout, IHotKey
    {
        public static readonly StyledProperty<ICommand> ChartMouseMovedProperty = AvaloniaProperty.Register<PageLayout, ICommand>(
            nameof(ChartMouseMoved));

        /// <summary>
        /// Children[0] is the trend chart and Children[1] a Border wrapping the SecurityKLineChart;
        /// PeroidNavigate reads which one is visible.
        /// </summary>
        private readonly Grid chartPanel;
        private readonly PrivotecPeriodsPanel pnlPeriods;
        private readonly F10BoardWidget _f10BoardWidget;
        private readonly IntelligentDiagnosisWidget _intelligentDiagnosisWidget;

        public ICommand ChartMouseMoved
        {
            get => GetValue(ChartMouseMovedProperty);
            set => SetValue(ChartMouseMovedProperty, value);
        }


        private SecurityPageInfoConfig PageConfig
        {
            get { return UserConfig.Instance.SecurityPageInfoConfig; }
        }

        public ReactiveCommand<Period, Unit> SwitchPeriodCommand { get; private set; }

        public PageLayout()
        {
            InitializeComponent();

            // Components come from the configured rest page first; OnPageInfoChanged replaces them
            // once page info changes.
            base.Components = PageConfig.GetRestPage().Components;

            chartPanel = this.FindControl<Grid>("ChartPanel");
            pnlPeriods = this.FindControl<PrivotecPeriodsPanel>("pnlPeriods");
            _f10BoardWidget = this.FindControl<F10BoardWidget>("F10BorderWidget");
            _f10BoardWidget.OnCefInput = MainController.Instance.MainViewModel.ElfKeyBoardViewModel.OnCefInput;

            _intelligentDiagnosisWidget = this.FindControl<IntelligentDiagnosisWidget>("IntelligentDiagnosisWidget");

            this.SwitchPeriodCommand = ReactiveCommand.Create<Period>((args) =>
            {
                this.SwitchPeroid(args);
            });
            this.pnlPeriods.OnSelectionsChanged = this.SwitchPeriodCommand;
            MainController.Instance.MainViewModel.ElfKeyBoardViewModel.QuotePanelPeroidNavigateAction += PeroidNavigate;
            MainController.Instance.MainViewModel.QuoteViewModel.SecurityChangeAction += SecurityChange;//商品改变时更新F10信息
            chartPanel.DoubleTapped += DoubleTappedCommand;
            // Registered for the tunnel phase with handledEventsToo, so arrow keys reach this
            // handler before the charts inside the grid, even when a child has marked them
            // handled.
            chartPanel.AddHandler(KeyDownEvent, KeyDownHandler, RoutingStrategies.Tunnel, true);
            this.chartPanel.PointerEnter += ChartPanel_PointerEnter;
            this.chartPanel.PointerLeave += ChartPanel_PointerLeave;
            this.RegisterControlHotKey(Key.F8, KeyF8HotKeyHandle);
        }

        private void ChartPanel_PointerLeave(object sender, PointerEventArgs e)
        {
            // Only moves with no button change (PointerUpdateKind.Other) hide the floating window.
            if (e.GetCurrentPoint(this).Properties.PointerUpdateKind == PointerUpdateKind.Other)
                MainController.Instance.MainViewModel.QuoteViewModel.ChartAndCrossLineMaskViewModel.FloatWindowVisible = false;
        }

        private void ChartPanel_PointerEnter(object sender, PointerEventArgs e)
        {
            if (e.GetCurrentPoint(this).Properties.PointerUpdateKind == PointerUpdateKind.Other)
                MainController.Instance.MainViewModel.QuoteViewModel.ChartAndCrossLineMaskViewModel.FloatWindowVisible = true;
        }

        private void KeyDownHandler(object sender, KeyEventArgs args)
        {
            // Keys with any modifier held are ignored. Up and Down exclusively zoom the K-line and
            // log a Cbas action, while Right and Left pass a step of +1 or -1, with 32, to
            // RefreshWithoutLagging.ExecuteLatest.
            if (args.KeyModifiers == KeyModifiers.None)
            {
                if (args.Key == Key.Down)
                {
                    MainController.Instance.MainViewModel.QuoteViewModel.ChartAndCrossLineMaskViewModel.HandleKLineOperation("ReduceKLine", true);
                    PrivotecCbas.Current.SendAction(new CbasKeyInput { Key_value = (int)Key.Down }, CbasMouseInput.NoneMouse, "键盘下键", "K线缩小");
                }
                else if (args.Key == Key.Up)
                {
                    MainController.Instance.MainViewModel.QuoteViewModel.ChartAndCrossLineMaskViewModel.HandleKLineOperation("EnlargeKLine", true);
                    PrivotecCbas.Current.SendAction(new CbasKeyInput { Key_value = (int)Key.Up }, CbasMouseInput.NoneMouse, "键盘上键", "K线放大");
                }
                if (args.Key == Key.Right)
                {
                    RefreshWithoutLagging.ExecuteLatest<int>(i =>
                    {
                        MainController.Instance.MainViewModel.QuoteViewModel.ChartAndCrossLineMaskViewModel.CrossLineHorizontalMove(i);
                    }, 1, 32);
                }
                if (args.Key == Key.Left)
                    RefreshWithoutLagging.ExecuteLatest<int>(i =>
                    {
                        MainController.Instance.MainViewModel.QuoteViewModel.ChartAndCrossLineMaskViewModel.CrossLineHorizontalMove(i);
                    }, -1, 32);
            }
        }

        public void DoubleTappedCommand(object sender, RoutedEventArgs args)
        {
            PeroidNavigate(false);
        }

        /// <summary>
        /// From the trend chart this always goes to the day period. From the K-line chart it goes
        /// to trend only when IsLatestKLine is true or isELFSkip is set, and the non-short-circuit
        /// | calls IsLatestKLine either way.
        /// </summary>
        private void PeroidNavigate(bool isELFSkip = false)
        {
            if (chartPanel.Children[0].IsVisible)
            {
                SwitchPeroid(Periods.day);
            }
            else
            {
                if (MainController.Instance.MainViewModel.QuoteViewModel.ChartAndCrossLineMaskViewModel.IsLatestKLine() | isELFSkip)
                {
                    SwitchPeroid(Periods.trend);
                }
            }
        }

        /// <summary>
        /// Keeps both widgets on the security that QuoteViewModel just switched to.
        /// </summary>
        private void SecurityChange(Security security)
        {
            _f10BoardWidget?.SetSecurity(security);
            _intelligentDiagnosisWidget?.SetSecurity(security);
        }

        /// <summary>
        /// F8快捷键处理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void KeyF8HotKeyHandle(object sender, HotKeyEventArgs e)
        {
            if (MainController.Instance.MainViewModel.QuoteViewModel.Period == Periods.trend)
                return;
            Period targetPeriod = null;
            var currentPeriod = MainController.Instance.MainViewModel.QuoteViewModel.Period;
            // Only periods marked Show take part, sorted by their main-chart order id.
            var validMainPeriods = MainController.Instance.MainViewModel.QuoteViewModel.QuotePeriods.Where(item => item.Show).Select(item => item.Period).OrderBy(p => p.GetOrderIdInMainChart()).ToList();
            var count = validMainPeriods.Count;
            var currIndex = validMainPeriods.IndexOf(currentPeriod);
            if (currIndex < count - 1)//周期轮播中周期取得的列表中不包含“分时和最新”周期，故除最后一个周期时都取下一个元素作为目标周期，否则把集合中【最新】周期为目标周期
            {
                // With shown periods [p0, p1, p2, p3], current p2 (index 2 < 3) gives p3, and
                // current p3 gives p1, skipping p0.
                targetPeriod = validMainPeriods[currIndex + 1];
            }
            else
            {
                targetPeriod = validMainPeriods[1];
            }
            // Packed mode switches at once. Otherwise the matching item is selected in the panel,
            // looked up in PeriodsAll before PeriodsShow, and the key is dropped if neither list
            // has it.
            if (pnlPeriods.Mode.Equals(SizeMode.Packed))
            {
                SwitchPeroid(targetPeriod);
            }
            else
            {
                var item = pnlPeriods.PeriodsAll.FirstOrDefault(item => item.Period == targetPeriod) ?? pnlPeriods.PeriodsShow.FirstOrDefault(item => item.Period == targetPeriod);
                if (item == null) return;
                pnlPeriods.SetLstItemsSelectedItem(item);
            }
        }

        private void SwitchPeroid(Period period)
        {
            // Runs before the equality check so it compares against the period still stored in
            // QuoteViewModel.
            SendCbas(MainController.Instance.MainViewModel.QuoteViewModel.Period, period);
            if (MainController.Instance.MainViewModel.QuoteViewModel.Period == period)
                return;
            PrivotecCbas.Current.SendAction(CbasKeyInput.NoneKey, new CbasMouseInput { Left_value = CbasUserInput.NONE }, "周期", period + "打开");

            this.chartPanel.Children[0].IsVisible = period.IsTrendPeriod();
            this.chartPanel.Children[1].IsVisible = period.IsKLinePeriod();
            MainController.Instance.MainViewModel.QuoteViewModel.Period = period;
            if (period.IsKLinePeriod())
            {
                // Focus lets the tunnelling arrow-key handler receive keys, and the K-line chart
                // takes the period as a string.
                this.chartPanel.Focus();
                (((Border)chartPanel.Children[1]).Child as SecurityKLineChart).Period = period.ToString();
            }
            else
            {
                // Leaving the K-line resets the cursor and turns off drag-move on the cross-line
                // mask.
                this.Cursor = Cursors.Arrow;
                MainController.Instance.MainViewModel.QuoteViewModel.ChartAndCrossLineMaskViewModel.IsDragMove = false;
            }
        }

        private void InitializeComponent()
        {
            AvaloniaXamlLoader.Load(this);
        }

        protected override void OnPageInfoChanged(AvaloniaPropertyChangedEventArgs args)
        {
            base.OnPageInfoChanged(args);
            var newPageinfo = args.NewValue as SecurityPageInfo;
            var oldPageinfo = args.OldValue as SecurityPageInfo;
            // Components and the load filter change only when the page info instance changes, but
            // the strategies below are rebuilt on every call.
            if (oldPageinfo != newPageinfo)
            {
                PrivotecCbas.Current.SendShow(PageInfo.Description, MainController.Instance.MainViewModel.QuoteViewModel.ChartAndCrossLineMaskViewModel.Period.IsKLinePeriod() ? "K线" : "分时");

                base.JudgeLoadFunc = this.IsSupportLoad;
                base.Components = newPageinfo.Components;
            }

            // Expects DataContext to be a QuoteViewModel.
            var viewModel = base.DataContext as QuoteViewModel;
            viewModel.HandicapViewModel.FinancePanel.FinanceStrategy = StrategyFactory.CreateFinanceDataStrategy(args.NewValue as SecurityPageInfo);
            viewModel.HandicapViewModel.WatchBoard.ImportantDataStrategy = StrategyFactory.CreateImportantDataStrategy(args.NewValue as SecurityPageInfo);
        }
        /// <summary>
        /// A non-negative Id() gives flag 1 and a negative one gives 0. When the flags differ and
        /// PageInfo is set, the old view is reported: Ids 3 then -1 report "K线", Ids -1 then 3
        /// report "分时", and Ids 3 then 5 send nothing.
        /// </summary>
        private void SendCbas(Period oldPeriod, Period newPeriod)
        {
            var oldFlag = oldPeriod.Id() >= 0 ? 1 : 0;
            var newFlag = newPeriod.Id() >= 0 ? 1 : 0;
            if (oldFlag != newFlag && PageInfo is not null)
            {
                PrivotecCbas.Current.SendShow(PageInfo.Description, oldFlag == 1 ? "K线" : "分时");
            }
        }

        /// <summary>
        /// Flag starts true and stays true for HideStatus.None. The Guest bit keeps it only for a
        /// non-guest token. The Vip bit, checked only while flag is still true, sets it to the
        /// token's IsGuest value.
        /// </summary>
        private bool IsSupportLoad(HideStatus status)
        {
            var flag = true;
            if (status != HideStatus.None)
            {
                if ((status & HideStatus.Guest) == HideStatus.Guest && flag)
                {
                    flag = !DataCenter.Current.UserToken.IsGuest;
                }

                if ((status & HideStatus.Vip) == HideStatus.Vip && flag)
                {
                    flag = DataCenter.Current.UserToken.IsGuest;
                }
            }

            return flag;
        }
    }
}
