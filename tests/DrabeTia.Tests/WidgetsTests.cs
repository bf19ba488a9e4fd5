using System;
using Avalonia.Controls;
using Avalonia.Headless;
using Avalonia.Headless.XUnit;
using Avalonia.Input;
using Avalonia.LogicalTree;
using DrabeTia.Widgets;
using System.Collections.Generic;
using System.Linq;
using DrabeTia.Glue;
using System.IO;
using System.Threading.Tasks;
using System.Xml.Linq;
using Avalonia.Threading;
using Privotec.Core;
using Privotec.Core.Protocols;
using Privotec.Sdk;
using Privotec.Sdk.Chips;
using Xunit;

namespace DrabeTia.Tests
{
    // DrabeTia.Widgets' chart indicators (the SDK calculator the K-line and trend charts call), against
    // values worked by hand.
    public class WidgetsTests
    {
        private static void Near(double[] expected, double[] actual, double tolerance)
        {
            Assert.Equal(expected.Length, actual.Length);
            for (int i = 0; i < expected.Length; i++)
                Assert.Equal(expected[i], actual[i], tolerance);
        }

        [Fact]
        public void Macd_EmasOfCloseThenDeaOfDiff_NaNCloseSkipped()
        {
            // short 2, long 3, average 2: EMA2 = 10, 32/3, 104/9; EMA3 = 10, 21/2, 45/4.
            double[] close = { 10, 11, 12 }, diff = new double[3], dea = new double[3], macd = new double[3];
            ChartDataCalcuator.CaculateMACD(true, close, close, 2, 3, 2, diff, dea, macd, new(), 3);
            Near(new[] { 0, 1.0 / 6, 11.0 / 36 }, diff, 1e-12);
            Near(new[] { 0, 1.0 / 9, 13.0 / 54 }, dea, 1e-12);
            Near(new[] { 0, 1.0 / 9, 7.0 / 54 }, macd, 1e-12);

            // An untraded minute gives NaN at its own bar and leaves the averages as they were.
            close = new[] { 10, double.NaN, 11 };
            ChartDataCalcuator.CaculateMACD(true, close, close, 2, 3, 2, diff, dea, macd, new(), 3);
            Assert.True(double.IsNaN(diff[1]) && double.IsNaN(macd[1]));
            Assert.Equal(1.0 / 6, diff[2], 1e-12);
        }

        [Fact]
        public void Kdj_RsvOverLastNBars_SmoothedFrom50()
        {
            double[] high = { 10, 12, 11, 9, 9 }, low = { 8, 9, 7, 8, 8 }, close = { 9, 12, 7, 8.5, 9 };
            double[] k = new double[5], d = new double[5], j = new double[5];
            ChartDataCalcuator.CalcKdj(high, low, close, 3, 3, 3, k, d, j);
            // RSV 50, 100, 0: K = 50, 200/3, 400/9; D = 50, 500/9, 1400/27; J = 3K - 2D.
            Near(new[] { 50, 200.0 / 3, 400.0 / 9 }, k[..3], 1e-9);
            Near(new[] { 50, 500.0 / 9, 1400.0 / 27 }, d[..3], 1e-9);
            Near(new[] { 50, 800.0 / 9, 800.0 / 27 }, j[..3], 1e-9);
            // Bar 3: highest 12, lowest 7, RSV 30. Bar 4 no longer sees bar 1's high 12:
            // highest 11, lowest 7, RSV 50.
            Assert.Equal(1070.0 / 27, k[3], 1e-9);
            Assert.Equal(3490.0 / 81, k[4], 1e-9);
        }

        [Fact]
        public void BollAndAverage_NaNUntilAFullWindow()
        {
            double[] close = { 1, 2, 3, 4 }, mid = new double[4], up = new double[4], down = new double[4];
            // n 3, width 2: the sample deviation of (1, 2, 3) is 1.
            ChartDataCalcuator.CalcKLineBoll(close, mid, up, down, 3, 2);
            Assert.True(double.IsNaN(mid[0]) && double.IsNaN(up[1]) && double.IsNaN(down[1]));
            Assert.Equal(new[] { 2.0, 3 }, mid[2..]);
            Assert.Equal(new[] { 4.0, 5 }, up[2..]);
            Assert.Equal(new[] { 0.0, 1 }, down[2..]);

            var ma = ChartDataCalcuator.CalculateAverage(new() { 1, 2, 3, 4, 5 }, 3);
            Assert.True(double.IsNaN(ma[0]) && double.IsNaN(ma[1]));
            Assert.Equal(new[] { 2.0, 3, 4 }, ma.GetRange(2, 3));
        }

        [Fact]
        public void NineTurn_CountsBarsAboveTheCloseFourBefore()
        {
            // 1..14 rising: bars 4..12 count 1..9, bar 13 starts a new run.
            var close = Enumerable.Range(1, 14).Select(i => (double)i).ToArray();
            int[] rise = new int[14], fall = new int[14];
            ChartDataCalcuator.GetNineTurnRiseData(close, rise);
            ChartDataCalcuator.GetNineTurnFallData(close, fall);
            Assert.Equal(new[] { 0, 0, 0, 0, 1, 2, 3, 4, 5, 6, 7, 8, 9, 1 }, rise);
            Assert.All(fall, c => Assert.Equal(0, c));

            // Only full runs: the unfinished run at bar 13 is not marked; a dip ends a run.
            ChartDataCalcuator.GetNineTurnRiseData(close, rise, true);
            Assert.Equal(new[] { 0, 0, 0, 0, 1, 2, 3, 4, 5, 6, 7, 8, 9, 0 }, rise);
            close[8] = 0;
            ChartDataCalcuator.GetNineTurnRiseData(close, rise, true);
            Assert.All(rise, c => Assert.Equal(0, c));
        }

        [Fact]
        public void Chips_TurnoverDecaysOldCost_WindowsSplitFarAndNear()
        {
            var day = new DateTime(2024, 1, 1);
            // Two one-price bars, each turning over half of 1000 circulating shares: bar 2 sells
            // half of bar 1's chips and buys 0.5 at 12, leaving 0.25 at 10.
            var bars = new List<ChipMaterialData>
            {
                ChipMaterialData.From(new SecurityKLineData { TradingDateTime = day, TradingOpen = 10, TradingHigh = 10, TradingLow = 10, TradingClose = 10, TradingVolume = 500 }, null),
                ChipMaterialData.From(new SecurityKLineData { TradingDateTime = day.AddDays(1), TradingOpen = 12, TradingHigh = 12, TradingLow = 12, TradingClose = 12, TradingVolume = 500 }, null),
            };
            bars.ForEach(b => b.CirculationStock = 1000);
            var provider = new ChipsProvider();
            var all = provider.CaculateChips(null, day.AddDays(1), bars, ChipsType.Chips, 0);
            Assert.Equal(new[] { (10.0, 0.25), (12.0, 0.5) }, all.Chips.Datas.Select(c => (c.CostPrice, c.Jeton)));
            Assert.True(all.IsValid && all.IsReady);
            Assert.Equal(1.0 / 3, ChipsProvider.CaculateWinner(all, 11, null), 12);
            Assert.Equal(12, ChipsProvider.GetProportionPrice(all, .5));
            // Selecting the first day leaves bar 2 out.
            Assert.Equal(0.5, provider.CaculateChips(null, day, bars, ChipsType.Chips, 0).AllJeton);
            // Far (flame): bought before the last bar; near (activity): within it.
            Assert.Equal(0.25, provider.CaculateChips(null, day.AddDays(1), bars, ChipsType.Flame, 1).AllJeton);
            Assert.Equal(0.5, provider.CaculateChips(null, day.AddDays(1), bars, ChipsType.Activity, 1).AllJeton);

            // A bar over a range: a triangle peaking at the bar's mean, or even.
            var wide = new List<ChipMaterialData> { new() { DateTime = day, Open = 10, High = 10.04, Low = 10, Close = 10.04, Volume = 1000, CirculationStock = 1000 } };
            var tri = provider.CaculateChips(null, day, wide, ChipsType.Chips, 0).Chips.Datas;
            Assert.Equal(new[] { 1, 2, 3, 2, 1 }, tri.Select(c => (int)Math.Round(c.Jeton * 9)));
            provider.CostAlgorithm = CostAlgorithmType.Average;
            Assert.All(provider.CaculateChips(null, day, wide, ChipsType.Chips, 0).Chips.Datas, c => Assert.Equal(0.2, c.Jeton, 12));
        }

        [AvaloniaFact]
        public void ConfirmBox_EnterYesEscapeCancel_OneWindowReused()
        {
            var parent = new Window();
            parent.Show();
            var results = new List<MessageResult>();
            try
            {
                MessageBox.ShowConfirmBox("删除分组？", results.Add, "自选", true, parent);
                var box = Assert.IsType<ConfirmBox>(Assert.Single(parent.OwnedWindows));
                Assert.Equal("自选", box.Title);
                Assert.Contains(box.GetLogicalDescendants().OfType<TextBlock>(), t => t.Text == "删除分组？");
                box.KeyPressQwerty(PhysicalKey.Enter, RawInputModifiers.None);
                Assert.False(box.IsVisible);

                MessageBox.ShowConfirmBox("再试", results.Add, null, true, parent);
                Assert.Same(box, Assert.Single(parent.OwnedWindows));
                Assert.Equal("提示", box.Title);
                box.KeyPressQwerty(PhysicalKey.Escape, RawInputModifiers.None);
                Assert.Equal(new[] { MessageResult.Yes, MessageResult.Cancel }, results);
            }
            finally
            {
                parent.Close();
            }
        }
        // Every grid shares one field-list property, so a lookup by its name finds the one each grid reads.
        [AvaloniaFact]
        public void SecurityDataGridSeries_TwoGrids_RegisterOneFieldListProperty()
        {
            _ = new SecurityDataGridSeries();
            _ = new SecurityDataGridSeries();
            Assert.Single(Avalonia.AvaloniaPropertyRegistry.Instance.GetRegistered(typeof(SecurityGridWidget)), p => p.Name == nameof(SecurityDataGridSeries.DisplayQuoteFields));
        }

        // A new tag list bound while the drop-down holds the selected sector folds to the same width
        // and marks its own first sector, with no resize; the drop-down keeps nothing of the old list.
        [AvaloniaFact]
        public void ThridBlockWidget_NewListWhileFolded_FoldsAndMarksWithoutResize()
        {
            BlockTagModel[] Tags(int from) => Enumerable.Range(from, 10).Select(i => new BlockTagModel("板块" + i, new Block(9000 + i, "板块" + i))).ToArray();
            var widget = new ThridBlockWidget { ThridBlockList = Tags(0) };
            var window = new Window { Content = widget, Width = 300 };
            window.Show();
            try
            {
                Dispatcher.UIThread.RunJobs();
                widget.SelectedBlock = (Block)widget.ThridBlockSimpleList.Last().Tag;
                Assert.True(widget.IsSimpleTagChecked);
                widget.ThridBlockList = Tags(20);
                Dispatcher.UIThread.RunJobs();
                Assert.NotEmpty(widget.ThridBlockSimpleList);
                Assert.Contains(widget.SimpleSelectedItem, widget.ThridBlockSimpleList);
                Assert.Equal(Tags(20).Select(t => t.Name), widget.ThridBlockMainList.Select(t => t.Name).Concat(widget.ThridBlockSimpleList.Select(t => t.Name)));
                Assert.True(widget.ThridBlockMainList[0].IsChecked);
            }
            finally
            {
                window.Close();
            }
        }
    }
    // The quote page's charts, fed replies of the stand-in quote server, compute their series and draw them.
    [Collection("DataCenter")]
    public class ChartWidgetsTests : IClassFixture<ChartWidgetsTests.Server>
    {
        public class Server
        {
            public StandIn.Servers.Quote.QuoteServerV2 Quote { get; } = new() { Port = 0, PushInterval = System.Threading.Timeout.InfiniteTimeSpan };
            public Server() => Quote.Start();
        }

        private readonly Server server;
        public ChartWidgetsTests(Server server) => this.server = server;

        private static IndicatorConfig Indicators()
        {
            var config = new IndicatorConfig();
            config.ImportConfig(XElement.Load(Path.Combine(AppContext.BaseDirectory, "UserConfig.xml")).Element("IndicatorConfig"));
            return config;
        }

        [AvaloniaFact]
        public async Task KLineChart_FedACandleReply_DrawsCandlesAndAverages()
        {
            await DataCenterTests.Start(server.Quote);
            var security = new Security("USHA600000");
            var fields = new List<QuoteField> { QuoteFields.date_time, QuoteFields.open, QuoteFields.high, QuoteFields.low, QuoteFields.close, QuoteFields.transaction_volume };
            var reply = new CandleReplyDataV2(await DataCenter.Current.RequestCandleV2(security, Periods.day, 0, "0", fields, new RightArgs()), Periods.day);
            var bars = reply.data.Select((d, i) => new SecurityKLineData
            {
                Index = i + 1, TradingOpen = d[QuoteFields.open].ValueAsDouble(), TradingHigh = d[QuoteFields.high].ValueAsDouble(),
                TradingLow = d[QuoteFields.low].ValueAsDouble(), TradingClose = d[QuoteFields.close].ValueAsDouble(),
                TradingVolume = d[QuoteFields.transaction_volume].ValueAsDouble(),
            }).ToList();
            // The extremes and column times, as the quote page's view model collects them.
            var data = new TradingKLineData { Security = security, KLineDatas = bars, MaxPrice = bars.Max(b => b.TradingHigh), MinPrice = bars.Min(b => b.TradingLow), MaxVolume = bars.Max(b => b.TradingVolume) };

            var chart = new SecurityKLineChart { Indicators = Indicators(), Period = Periods.day.name, Periods = new DateTime[bars.Count + 1] };
            List<ExRightStatus> Modes() => new() { new() { Name = "不复权" }, new() { Name = "前复权", Selected = true } };
            chart.KLineExRight = Modes();
            var window = new Window { Width = 600, Height = 500, Content = chart };
            window.Show();
            chart.TradingKLineDatas = data;
            var context = (SecurityChartKLineDataContext)chart.DataContext;
            Assert.Equal(bars.Count, context.TradingKLineDatas.Count);
            var ma5 = context.MADatas.First(m => m.Name == "MA5");
            Assert.Equal(bars.Skip(bars.Count - 5).Average(b => b.TradingClose), ((TrendItem)ma5.Points.Last()).Value, 6);
            // Rising candles red, falling ones green, in the price pane above the volume bars.
            Assert.True(OxyPlotRendererTests.CountPixels(window, 255, 0, 0) > 50);
            Assert.True(OxyPlotRendererTests.CountPixels(window, 0, 128, 0) > 50);
            // The title's ex-rights box shows the selected mode, the text that opens its list, also
            // after the modes come again (each security the page shows).
            chart.KLineExRight = Modes();
            Dispatcher.UIThread.RunJobs();
            Assert.Equal("前复权", chart.GetLogicalDescendants().OfType<TextBlock>().Single(t => t.Name == "txtSelected").Text);
            window.Close();
        }
            [AvaloniaFact]
        public async Task TrendChart_FedATrendReply_DrawsPriceAverageAndMacd()
        {
            await DataCenterTests.Start(server.Quote);
            var security = new Security("USHA600519");
            var fields = new List<QuoteField> { QuoteFields.latest, QuoteFields.average_price, QuoteFields.transaction_volume };
            var reply = new TrendReplyData(await DataCenter.Current.RequestTrendV2(security, "0", fields)).data;
            var data = new TradingTrendData { Security = security, PrevClose = reply[0].field_values[QuoteFields.latest].ValueAsDouble() };
            for (int i = 0; i < reply.Count; i++)
                data.PointDatas[reply[i].date_time] = new SecurityPointData
                {
                    Index = i, TradingTime = reply[i].date_time, TradingLatest = reply[i].field_values[QuoteFields.latest].ValueAsDouble(),
                    TradingAverage = reply[i].field_values[QuoteFields.average_price].ValueAsDouble(), TradingVolume = reply[i].field_values[QuoteFields.transaction_volume].ValueAsDouble(),
                };
            data.MaxPrice = data.PointDatas.Values.Max(p => p.TradingLatest);
            data.MinPrice = data.PointDatas.Values.Min(p => p.TradingLatest);
            data.MaxVolume = data.PointDatas.Values.Max(p => p.TradingVolume);

            var chart = new SecurityTrendChart { Indicators = Indicators(), Periods = new[] { reply[0].date_time, reply[^1].date_time } };
            var window = new Window { Width = 600, Height = 500, Content = chart };
            window.Show();
            chart.TradingTrendDatas = data;
            Dispatcher.UIThread.RunJobs();
            var context = chart.DataContext;
            var items = (List<TrendItem>)context.GetType().GetProperty("TradingTrendDatas").GetValue(context);
            Assert.Equal(reply.Count, items.Count);
            // The average line in orange, the MACD bars in red and green.
            Assert.True(OxyPlotRendererTests.CountPixels(window, 255, 165, 0) > 50);
            Assert.True(OxyPlotRendererTests.CountPixels(window, 255, 0, 0) + OxyPlotRendererTests.CountPixels(window, 0, 128, 0) > 20);
            window.Close();
        }
    }
}
