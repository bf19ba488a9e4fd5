using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DrabeTia.Glue;
using DrabeTia.Page.Strategy;
using DrabeTia.Page.ViewModels;
using Privotec.Core;
using Privotec.Sdk;
using Xunit;

namespace DrabeTia.Tests
{
    // The DrabeTia.Page pages and windows, through their view models.
    public class PageTests
    {
        // System settings: a chosen option is written to SystemConfig, and the second name of
        // the zoom option follows it.
        [Fact]
        public void SystemSettingsWriteTheChosenOptionToSystemConfig()
        {
            var vm = new SystemSettingViewModel();
            var changed = new List<string>();
            vm.PropertyChanged += (_, e) => changed.Add(e.PropertyName);
            var other = vm.ZoomKlineSelectedIndex == 0 ? 1 : 0;

            vm.ZoomKlineSelectedIndex = other;

            Assert.Equal(other, (int)SystemConfig.Instance.ZoomKline);
            Assert.Equal(other, vm.SwtichSecuritySelectedIndex);
            Assert.Contains(nameof(vm.SwtichSecuritySelectedIndex), changed);
            Assert.Equal(other, new SystemSettingViewModel().ZoomKlineSelectedIndex);
        }

        // Interval statistics (a drag on the intraday chart): prices, range and the amount
        // traded between the two points, the sums before the start taken off.
        [Fact]
        public async Task TrendIntervalStatisticsCoverTheDraggedPoints()
        {
            var trend = new TradingTrendData();
            var t0 = new DateTime(2026, 12, 18, 9, 30, 0);
            double[] prices = { 10, 11, 9.5, 10.5 };
            for (int i = 0; i < prices.Length; i++)
                trend.PointDatas[t0.AddMinutes(i)] = new SecurityPointData
                {
                    Index = i, TradingTime = t0.AddMinutes(i), TradingLatest = prices[i],
                    TradingSumAmount = 1000 * (i + 1), TradingSumVolume = 100 * (i + 1)
                };

            var result = await TrendIntervalStrategyComman.Instance.CalculateTrendIntervalStatistics(new Security("USHA600000"), trend, 1, 3);

            var rows = result.IntervalData.ToDictionary(r => r.Title, r => r.Value);
            Assert.Equal(3, result.IntervalCount);
            Assert.Equal(t0.AddMinutes(1), result.StartTime);
            Assert.Equal(11.0, rows["起始价"]);
            Assert.Equal(10.5, rows["终止价"]);
            Assert.Equal(11.0, rows["最高"]);
            Assert.Equal(9.5, rows["最低"]);
            Assert.Equal(-0.5 / 11 * 100, (double)rows["涨跌幅"], 6);
            Assert.Equal(3000.0, rows["金额"]);
        }

        // A pushed point without a volume keeps the average; the next valid push goes on from it.
        [Fact]
        public void FuturesAverageSurvivesAPushWithoutVolume()
        {
            var avg = new AverageStrategyChinaFutures();
            Dictionary<QuoteField, FieldValue> Push(double volume, double latest) => new()
            {
                [QuoteFields.transaction_volume] = new FieldValue(volume),
                [QuoteFields.latest] = new FieldValue(latest),
            };
            Assert.Equal(10, avg.CalculatePushAverage(Push(100, 10)));
            Assert.Equal(10, avg.CalculatePushAverage(Push(double.NaN, 11)));
            Assert.Equal(1600.0 / 150, avg.CalculatePushAverage(Push(150, 12)), 6);
        }

        // Chips (cost distribution): the panel shows for candle periods only, follows the
        // newest candle until the chart selects another, and ignores the chart while a pushed
        // series has no candles.
        [Fact]
        public void ChipsPanelFollowsTheKLineSelection()
        {
            var vm = new ChipsViewModel { Security = new Security("USHA600000") };
            vm.DeepVisible = true;
            Assert.False(vm.IsVisible);
            Messenger.Default.Send(Periods.day, "PeriodChangedToken");
            Assert.True(vm.IsVisible);

            var days = new[] { new DateTime(2026, 12, 16), new DateTime(2026, 12, 17), new DateTime(2026, 12, 18) };
            var kline = new TradingKLineData { Periods = days, KLineDatas = days.Select(d => new SecurityKLineData { TradingDateTime = d }).ToList() };
            Messenger.Default.Send(kline, "KLineDataChangedToken");
            Assert.Equal(days[2], vm.SelectTime);

            Messenger.Default.Send(days[1], "KLineSelectChanged");
            Assert.Equal(days[1], vm.SelectTime);
            Assert.True(vm.IsVisibleCursor);

            Messenger.Default.Send(new TradingKLineData { Periods = days }, "KLineDataChangedToken");
            Messenger.Default.Send(days[2], "KLineSelectChanged");
            Assert.Equal(days[1], vm.SelectTime);
            GC.KeepAlive(vm);
        }

        // Interval statistics: the chart's drag mask (with its F10 board) that the quote page's
        // layout loads by name is built; its views' ancestor bindings resolve at run time.
        [Avalonia.Headless.XUnit.AvaloniaFact]
        public void ChartDragMaskIsBuilt() => Assert.NotNull(new DrabeTia.Widgets.DrawLayerMask());

        // The drag mask takes its chart's area after an area it cannot take (the chart's first
        // one, before its layout, has a negative size).
        [Avalonia.Headless.XUnit.AvaloniaFact]
        public void ChartDragMaskFollowsItsChartAfterAnAreaItCannotTake()
        {
            var mask = new DrabeTia.Widgets.DrawLayerMask();
            try { mask.CanvasBounds = new Avalonia.Rect(10, 8, -20, -31); } catch (ArgumentException) { }
            mask.CanvasBounds = new Avalonia.Rect(10, 8, 300, 200);
            Assert.Equal(200, mask.Height);
        }

        // The simple F10 board closed by its close button opens again from the tools menu (which
        // closes the board, then opens it unless it is still closing) with its text shown.
        [Avalonia.Headless.XUnit.AvaloniaFact]
        public async Task ClosedF10BoardOpensAgain()
        {
            // the close click reports to telemetry, which a started program sets up
            Privotec.Cbas.CbasData.OpTime ??= () => 0;
            Privotec.Cbas.CbasData.ThemeType ??= () => "dark";
            var board = new DrabeTia.Widgets.F10Board();
            typeof(DrabeTia.Widgets.F10Board).GetMethod("Close_Click", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(board, new object[] { null, null });
            await board.Close();
            Assert.False(board.IsClosing);
            await board.Open();
            Assert.Equal(1, Avalonia.Controls.ControlExtensions.FindControl<Avalonia.Controls.StackPanel>(board, "text_panel").Opacity);
        }

        // Guest invitation: the first card shows its tips, and the right arrow shows the next
        // card once (one telemetry record).
        [Avalonia.Headless.XUnit.AvaloniaFact]
        public void GuestInvitationArrowShowsTheNextCardOnce()
        {
            Privotec.Cbas.CbasData.OpTime ??= () => 0;
            Privotec.Cbas.CbasData.ThemeType ??= () => "dark";
            B2CAppTests.AppResources();
            var view = new DrabeTia.Page.Views.GuestInvitationView();
            var carousel = Avalonia.LogicalTree.LogicalExtensions.GetLogicalDescendants(view).OfType<DrabeTia.UI.Avalonia.Controls.ImageCarousel>().Single();
            var tips = Avalonia.Controls.ControlExtensions.FindControl<Avalonia.Controls.TextBlock>(carousel, "tips_message");
            Assert.Equal("马上掌握核心战法！", tips.Text);
            var shown = new List<string>();
            carousel.ImageChanged += (_, e) => shown.Add(e.NewImage.Name);
            Avalonia.Controls.ControlExtensions.FindControl<Avalonia.Controls.Button>(carousel, "right_button")
                .RaiseEvent(new Avalonia.Interactivity.RoutedEventArgs(Avalonia.Controls.Button.ClickEvent));
            Assert.Equal(new[] { "新用户福利" }, shown);
        }
    }
}
