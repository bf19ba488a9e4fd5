using Avalonia.Controls;
using Avalonia.Headless.XUnit;
using Avalonia.Interactivity;
using Avalonia.LogicalTree;
using Avalonia.VisualTree;
using DrabeTia.Glue;
using DrabeTia.Page;
using DrabeTia.Page.Controller;
using DrabeTia.Page.Pages;
using DrabeTia.UI.Avalonia;
using DrabeTia.UI.Avalonia.Controls;
using DrabeTia.UI.Avalonia.PrivotecConvers;
using DrabeTia.Widgets;
using Privotec.Core;
using Xunit;
using static DrabeTia.Tests.TestSupport;
using SecurityKLineChart = DrabeTia.Widgets.SecurityKLineChart;

namespace DrabeTia.Tests
{
    // The K-line part of the security quote page in the main window a B2C login opens:
    // ex-rights, nine-turn signals, the indicator and period settings windows, interval statistics.
    [Collection("DataCenter")]
    public class KLineTests : IClassFixture<MvvmAppTests.Servers>, IDisposable
    {
        private readonly MvvmAppTests.Servers servers;
        public KLineTests(MvvmAppTests.Servers servers) => this.servers = servers;
        public void Dispose() => TestSupport.CloseWindows();

        /// <summary>Shows 浦发银行 on the quote page and switches the chart to the period as the period bar does.</summary>
        async Task<(SecurityKLineChart Chart, SecurityChartKLineDataContext Context)> ShowKLine(Period period)
        {
            var window = await PageJobsTests.Open(servers);
            await QuotePageTests.ShowQuotePage(new Security("USHA600000"));
            PageLayout layout = null;
            await Until(() => (layout = window.GetVisualDescendants().OfType<PageLayout>().FirstOrDefault(l => l.IsEffectivelyVisible)) != null);
            layout.SwitchPeriodCommand.Execute(period).Subscribe();
            SecurityKLineChart chart = null;
            await Until(() => (chart = window.GetVisualDescendants().OfType<SecurityKLineChart>().FirstOrDefault(c => c.IsEffectivelyVisible)) != null);
            var context = (SecurityChartKLineDataContext)chart.Context;
            await Until(() => context.TradingKLineData?.Security?.ToString() == "USHA600000" && context.TradingKLineData.KLineDatas.Count > 0);
            return (chart, context);
        }

        static void Click(Button button) => button.RaiseEvent(new RoutedEventArgs(Button.ClickEvent));

        // Ex-rights: picking 后复权 in the chart's choice reloads the candles backward-adjusted (the
        // stand-in's 600000 pays 0.32 on 2025-04-10, so a later close rises by it), and the choice is
        // kept in the user config that the next request reads.
        [AvaloniaFact]
        public async Task ExRightPickReloadsTheCandlesAdjusted()
        {
            var (chart, context) = await ShowKLine(Periods.day);
            var choice = chart.GetLogicalDescendants().OfType<PrivotecSimpleComboBox>().Single();
            Assert.Equal(new[] { "不复权", "前复权", "后复权" }, context.KLineExRightDisplay.Select(d => d.Name));
            var bars = servers.Quote.Data.ById["USHA600000"].Bars;
            async Task Pick(int index, double dividend)
            {
                choice.SelectedItem = context.KLineExRightDisplay[index];
                choice.SelectionChangedEvent.Execute(choice.Tag.ToString());
                // the day before the latest is past the dividend and no longer traded
                await Until(() => context.TradingKLineData.KLineDatas.Count > 1 && context.TradingKLineData.KLineDatas[^2] is var bar
                    && Math.Abs(bar.TradingClose - dividend - bars.Single(b => StandIn.Servers.Quote.MarketData.DateOf((int)b[0]) == bar.TradingDateTime.Date)[4]) < 0.001);
            }
            await Pick(2, 0.32);
            Assert.Equal(RightStatus.Backward, UserConfig.Instance.KLineRightConfig.ExRightSettings.Single(s => s.Selected).Value);
            await Pick(1, 0);
        }

        // The time axis labels its bars with their dates, not their numbers.
        [AvaloniaFact]
        public void KLineTimeAxisShowsDates()
        {
            var chart = new SecurityKLineChart { Periods = new[] { new DateTime(2026, 1, 5), new DateTime(2026, 1, 6) } };
            var window = new Window { Width = 600, Height = 500, Content = chart };
            window.Show();
            Avalonia.Threading.Dispatcher.UIThread.RunJobs();
            Assert.Equal("2026-01", chart.FindControl<OxyPlot.Avalonia.Plot>("CandleMain").Axes[1].CreateModel().FormatValue(1));
            window.Close();
        }

        // Nine-turn: the 九转 switch turns the average lines off and marks the counts on the candles;
        // each mark stands on its bar (a rise count at the bar's high, a fall count, negative, at its
        // low) and counts 1 to 9. The switch back brings the averages again.
        [AvaloniaFact]
        public async Task NineTurnSwitchMarksTheCountsOnTheirBars()
        {
            var (chart, context) = await ShowKLine(Periods.week);
            var button = chart.GetLogicalDescendants().OfType<PopupShieldButton>().Single(b => b.Content as string == "九转");
            if (context.IsShowZhuan9)
                Click(button);
            Click(button);
            Assert.True(context.IsShowZhuan9);
            Assert.False(context.IsShowMA);
            await Until(() => context.Zhuan9Datas.Count > 0 && context.Zhuan9Datas[0].Points.Count > 0);
            var data = context.TradingKLineData;
            foreach (TrendItem mark in context.Zhuan9Datas[0].Points)
            {
                var bar = data.KLineDatas[data.OffSet + (int)mark.X - 1];
                Assert.InRange(Math.Abs(mark.Average), 1, 9);
                Assert.Equal(mark.Average > 0 ? bar.TradingHigh : bar.TradingLow, mark.Value);
            }
            Click(button);
            Click(chart.GetLogicalDescendants().OfType<ShieldButton>().Single(b => b.Content as string == "均线"));
            await Until(() => context.IsShowMA && context.MADatas.Count > 0 && context.MADatas[0].Points.Count > 0);
        }

        // BOLL: its switch (which threw on the band lines' widths) draws the three bands in place of
        // the averages, the middle one the 20-bar average of the closes; the MA switch brings the
        // averages back.
        [AvaloniaFact]
        public async Task BollSwitchDrawsTheBands()
        {
            var (chart, context) = await ShowKLine(Periods.day);
            var boll = chart.GetLogicalDescendants().OfType<ShieldButton>().Single(b => b.Content as string == "BOLL");
            if (context.IsShowBOLL)
                Click(boll);
            Click(boll);
            Assert.True(context.IsShowBOLL);
            Assert.False(context.IsShowMA);
            await Until(() => context.BOLLDatas.Count == 3 && context.BOLLDatas.All(d => d.Points.Count > 0));
            Assert.Equal(new[] { "MID", "UPPER", "LOWER" }, context.BOLLDatas.Select(d => d.Name));
            var closes = context.TradingKLineData.KLineDatas.Select(k => k.TradingClose).ToList();
            var mid = (TrendItem)context.BOLLDatas[0].Points[^1];
            Assert.Equal(closes.TakeLast(20).Average(), mid.Value, 6);
            Assert.True(((TrendItem)context.BOLLDatas[1].Points[^1]).Value > mid.Value && ((TrendItem)context.BOLLDatas[2].Points[^1]).Value < mid.Value);
            Click(chart.GetLogicalDescendants().OfType<ShieldButton>().Single(b => b.Content as string == "均线"));
            Assert.True(context.IsShowMA);
            Assert.False(context.IsShowBOLL);
        }

        // Indicator settings: the MA icon opens the settings window of the averages for the period,
        // one row per average.
        [AvaloniaFact]
        public async Task MAIconOpensTheIndicatorSettings()
        {
            var (chart, context) = await ShowKLine(Periods.day);
            if (context.IsShowZhuan9)
                Click(chart.GetLogicalDescendants().OfType<PopupShieldButton>().Single(b => b.Content as string == "九转"));
            if (context.IsShowBOLL)
                Click(chart.GetLogicalDescendants().OfType<ShieldButton>().Single(b => b.Content as string == "BOLL"));
            Window opened = null;
            using var _ = Window.WindowOpenedEvent.AddClassHandler<IndicatorConfigWindow>((w, _) => opened = w);
            Click(chart.GetLogicalDescendants().OfType<PrivotecIcon>().Single(i => (string)i.Tag == "MA"));
            await Until(() => opened is { IsVisible: true });
            Assert.Equal("均线(日线)", opened.Title);
            Assert.Contains(opened.GetLogicalDescendants().OfType<TextBlock>(), t => t.Text == "MA120");
            opened.Close();
        }

        // Interval statistics: a span of days asked for (as the statistics window's date pickers
        // do) opens the statistics window with the span's figures written out.
        [AvaloniaFact]
        public async Task IntervalOpensTheStatisticsWindowWithItsFigures()
        {
            var (_, context) = await ShowKLine(Periods.day);
            var vm = MainController.Instance.MainViewModel.QuoteViewModel.ChartAndCrossLineMaskViewModel;
            var bars = context.TradingKLineData.KLineDatas;
            // the press that starts a drag turns the cross line on with the float window of its bar
            vm.CrossLineAndFloatWindowVisible = false;
            vm.CrossLineAndFloatWindowVisible = true;
            Assert.NotEmpty(vm.FloatWindowData);
            IntervalStatisticsPopWindow pop = null;
            using var _ = Window.WindowOpenedEvent.AddClassHandler<IntervalStatisticsPopWindow>((w, _) => pop = w);
            // a reload of the candles (the chart settling its size) empties them for a moment, and a
            // span asked for then is dropped; it is asked for again each second until the window opens
            var asked = 0;
            await Until(() =>
            {
                if (pop == null && asked++ % 20 == 0)
                    vm.UpdateIntervalCommand.Execute(new IntervalUpdatedArgs { Start = bars[^11].TradingDateTime, End = bars[^2].TradingDateTime }).Subscribe();
                return pop is { IsVisible: true };
            });
            var items = pop.Items.Cast<BaseStyleItemData>().ToList();
            var format = new ValueFormatConverter();
            Assert.Equal(bars[^2].TradingClose.ToString("F2"), format.Convert(items.Single(i => i.Title == "终止价"), typeof(string), null, null));
            Assert.DoesNotContain(items, i => (string)format.Convert(i, typeof(string), null, null) == "--" && i.Title != "大盘对比");
            // the end date picker shows the span's last day on its button
            var end = pop.GetVisualDescendants().OfType<PrivotecDatePicker>().Last();
            Assert.Equal(bars[^2].TradingDateTime.Date, end.SelectedDate?.Date);
            Assert.Equal(end.SelectedDate.Value.ToString(end.DateTimeFormat), end.GetVisualDescendants().OfType<Button>().Single(b => b.Name == "PART_Button").Content);
            pop.Close();
        }

        // A new bar pushed while the window is scrolled back into older history leaves the window
        // where it is (the newest bar taken off comes back as the new bar).
        [AvaloniaFact]
        public async Task NewBarLeavesAWindowScrolledBackInPlace()
        {
            await ShowKLine(Periods.day);
            var vm = MainController.Instance.MainViewModel.QuoteViewModel.ChartAndCrossLineMaskViewModel;
            const System.Reflection.BindingFlags flags = System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance;
            var first = vm.GetType().GetField("firstKLineInCache", flags);
            var cacheField = vm.GetType().GetField("kLineDatasCache", flags);
            var candles = vm.GetType().GetField("candleCount", flags);
            // the chart settling its size reloads the candles into a new list; the step is taken
            // again until no reload came between its start and its end
            List<SecurityKLineData> cache;
            do
            {
                await Until(() => ((List<SecurityKLineData>)cacheField.GetValue(vm)).Count > (int)candles.GetValue(vm) + 1);
                cache = (List<SecurityKLineData>)cacheField.GetValue(vm);
                cache.RemoveAt(cache.Count - 1);
                first.SetValue(vm, 0);
                await (Task)vm.GetType().GetMethod("TradeKLinePushed", flags, Type.EmptyTypes).Invoke(vm, null);
            } while (cache != cacheField.GetValue(vm));
            Assert.Equal(0, first.GetValue(vm));
        }

        // The statistics' value formats: prices with their digits, ratios in percent, the change
        // signed, counts as they are, amounts in 万/亿; a NaN or a value of another type gives "--".
        [Fact]
        public void ValueFormatsOfTheStatistics()
        {
            var format = new ValueFormatConverter();
            string F(object value, ValueFormat f, int digits = 2) => (string)format.Convert(new BaseStyleItemData { Value = value, ValueFormat = f, Digits = digits }, typeof(string), null, null);
            Assert.Equal("9.568", F(9.5678, ValueFormat.Price2, 3));
            Assert.Equal("3.10%", F(3.1, ValueFormat.PRatio));
            Assert.Equal("+2.50%", F(2.5, ValueFormat.WholeNumber));
            Assert.Equal("-2.50%", F(-2.5, ValueFormat.WholeNumber));
            Assert.Equal("12", F(12, ValueFormat.Count));
            Assert.Equal("2.50亿", F(2.5e8, ValueFormat.Money));
            Assert.Equal("--", F(double.NaN, ValueFormat.Price2));
            Assert.Equal("--", F(12.0, ValueFormat.Count));
        }

        // Trend chart switches: KDJ shows its pane with its lines, MACD hides its own, and 九转
        // marks the counts on the price line (600519's minutes hold a run of nine) in the chart's text colour; each switch back restores them.
        [AvaloniaFact]
        public async Task TrendSwitchesShowTheirPanesAndTheNineTurnCounts()
        {
            var window = await PageJobsTests.Open(servers);
            MainController.Instance.NavigateTo((int)PageConstant.NavigateInX.Quote);
            await MainController.Instance.SwitchSecurity(new Security("USHA600519"));
            DrabeTia.Widgets.SecurityTrendChart chart = null;
            await Until(() => (chart = window.GetVisualDescendants().OfType<DrabeTia.Widgets.SecurityTrendChart>().FirstOrDefault(c => c.IsEffectivelyVisible)) != null);
            chart.StartRefreshData();
            var context = chart.DataContext;
            T Get<T>(string name) => (T)context.GetType().GetProperty(name).GetValue(context);
            await Until(() => Get<List<TrendItem>>("TradingTrendDatas")?.Count > 0);
            var rows = chart.GetLogicalDescendants().OfType<Grid>().First(g => g.Name == "mainGrid").RowDefinitions;
            Button Switch(string title) => chart.GetLogicalDescendants().OfType<Button>().Single(b => b.Content as string == title);
            foreach (var (title, flag, row) in new[] { ("KDJ", "IsShowKDJ", 4), ("MACD", "IsShowMACD", 3), ("九转", "IsShow9Zhuan", -1) })
            {
                var was = Get<bool>(flag);
                Click(Switch(title));
                Assert.NotEqual(was, Get<bool>(flag));
                if (row > 0)
                    Assert.Equal(!was, rows[row].Height.Value > 0);
            }
            Assert.NotEmpty(Get<List<ChartDrawingData>>("KDJDatas"));
            if (Get<bool>("IsShow9Zhuan"))
            {
                Assert.NotEmpty(Get<List<TrendItem>>("TradingTrend9Zhuan"));
                Assert.All(Get<List<TrendItem>>("TradingTrend9Zhuan"), mark => Assert.InRange(Math.Abs(mark.Average), 1, 9));
            }
            // the counts (and axis labels) are written in the theme's foreground, not OxyPlot's default black
            var main = chart.GetLogicalDescendants().OfType<OxyPlot.Avalonia.Plot>().Single(p => p.Name == "TrendMain");
            Assert.Equal(Avalonia.Application.Current.FindResource("PalleteColor.Foreground.C2"), main.TextColor);
            Click(Switch("KDJ"));
            Click(Switch("MACD"));
            Click(Switch("九转"));
        }

        // Period settings: 自定义 in the period bar's list opens the custom-period window.
        [AvaloniaFact]
        public async Task CustomButtonOpensThePeriodSettings()
        {
            await ShowKLine(Periods.day);
            var window = await PageJobsTests.Open(servers);
            var panel = window.GetVisualDescendants().OfType<PrivotecPeriodsPanel>().First(p => p.IsEffectivelyVisible);
            PrivotecWindow opened = null;
            using var _ = Window.WindowOpenedEvent.AddClassHandler<PrivotecWindow>((w, _) => { if (w.Title == "自定义周期") opened = w; });
            Click(panel.GetLogicalDescendants().OfType<Button>().Single(b => b.Content as string == "自定义"));
            await Until(() => opened is { IsVisible: true });
            Assert.Single(opened.GetLogicalDescendants().OfType<IndicatorPeriodsConfig>());
            opened.Close();
        }
    }
}
