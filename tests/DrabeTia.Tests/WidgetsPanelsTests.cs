using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Avalonia.Controls;
using Avalonia.Headless.XUnit;
using Avalonia.Interactivity;
using Avalonia.Markup.Xaml.Styling;
using DrabeTia.Glue;
using DrabeTia.Util.Inherit;
using WatchBoard = DrabeTia.Widgets.WatchBoard;
using DrabeTia.Widgets;
using Privotec.Core;
using Privotec.Core.Protocols;
using Privotec.Sdk;
using Xunit;

namespace DrabeTia.Tests
{
    // DrabeTia.Widgets' handicap panels of the quote page fed stand-in data: what each one computes from it.
    public class WidgetsPanelsTests
    {
        // The widgets read their colours and field converters from the application's resources.
        private static IDisposable ColourScheme()
        {
            var included = new[] { "Theme/ColorSchemes/NewColorsDark.xaml", "PrivotecConvers/PrivotecConversRes.axaml" }
                .Select(path => new ResourceInclude(new Uri("avares://DrabeTia.UI.Avalonia/")) { Source = new Uri("avares://DrabeTia.UI.Avalonia/" + path) }).ToList();
            included.ForEach(Avalonia.Application.Current.Resources.MergedDictionaries.Add);
            return System.Reactive.Disposables.Disposable.Create(() => included.ForEach(r => Avalonia.Application.Current.Resources.MergedDictionaries.Remove(r)));
        }

        [AvaloniaFact]
        public void MainFunds_BandsFromFundFields_SmallOrdersAreTheRest_PieShares()
        {
            using var _ = ColourScheme();
            var funds = new MainFunds();
            var fields = new Dictionary<QuoteField, double>
            {
                [QuoteFields.transaction_amount] = 1_000_000,
                [QuoteFields.BIGBUYMONEY1] = 200_000, [QuoteFields.P_BIGBUYMONEY1] = 100_000,
                [QuoteFields.BIGSELLMONEY1] = 100_000, [QuoteFields.P_BIGSELLMONEY1] = 0,
                [QuoteFields.BIGBUYMONEY2] = 100_000, [QuoteFields.P_BIGBUYMONEY2] = 0,
                [QuoteFields.BIGSELLMONEY2] = 200_000, [QuoteFields.P_BIGSELLMONEY2] = 0,
                [QuoteFields.BIGBUYMONEY3] = 100_000, [QuoteFields.P_BIGBUYMONEY3] = 0,
                [QuoteFields.BIGSELLMONEY3] = 100_000, [QuoteFields.P_BIGSELLMONEY3] = 0,
            };
            funds.SetValue(MainFunds.MainFundDatasProperty, new MainFundData { IsHSAB = true, MainFundDatas = fields });

            // In ten thousands: super-large 30/10, large 10/20, medium 10/10, small 50/60.
            Assert.Equal(new[] { 30.0, 10, 10, 50 }, funds.LstInOutflows.Select(r => r.Inflow));
            Assert.Equal(new[] { 10.0, 20, 10, 60 }, funds.LstInOutflows.Select(r => r.Outflow));
            Assert.Equal((40.0, 30.0, 10.0), (funds.MainInflow, funds.MainOutflow, funds.MainNetflow));
            Assert.Equal(200, funds.TotalFlow);
            Assert.Equal(new[] { 80.0, 40, 0, 40 }, funds.LstInOutflows.Select(r => r.BarLength));
            // The ring: inflows in row order, then outflows from the small orders back.
            var pie = funds.LstPiePercentage;
            Assert.Equal(8, pie.Count);
            Assert.Equal(("流入特大单", 15.0, 15.0, "15%"), (pie[0].Name, pie[0].ActualPercent, pie[0].PiePercent, pie[0].Label));
            Assert.Equal("", pie[2].Label);
            Assert.Equal(("流出小单", 30.0), (pie[4].Name, pie[4].ActualPercent));

            // A quote that is not an A/B share leaves the panel as it was.
            funds.SetValue(MainFunds.MainFundDatasProperty, new MainFundData { IsHSAB = false, MainFundDatas = new() });
            Assert.Equal(40, funds.MainInflow);

            // A snapshot with no flows yet (all zero) draws no bars.
            funds.SetValue(MainFunds.MainFundDatasProperty, new MainFundData { IsHSAB = true, MainFundDatas = fields.ToDictionary(f => f.Key, f => 0.0) });
            Assert.Equal(new[] { 0.0, 0, 0, 0 }, funds.LstInOutflows.Select(r => r.BarLength));
        }

        // With the Hong Kong board switched off, a Hong Kong stock hides the bid/ask board; a
        // cleared security (data context gone) leaves it as it is.
        [AvaloniaFact]
        public void BidAskBoard_HiddenForHongKongWhenSwitchedOff_ClearedSecurityKeepsIt()
        {
            using var _ = ColourScheme();
            var board = new BidAskBoard();
            board.SetValue(BidAskBoard.IsShowInHongKongProperty, false);
            board.Security = new Security("UHKM00700");
            Assert.False(board.IsVisible);
            board.Security = null;
            Assert.False(board.IsVisible);
        }

        [AvaloniaFact]
        public void WatchBoard_SplitsByPage_AndRoutesAPushedRowToItsList()
        {
            using var _ = ColourScheme();
            var board = new WatchBoard();
            var rows = new PrivotecObservableCollection<SecurityWatchData>(
                Enumerable.Range(0, 22).Select(i => new SecurityWatchData { FieldValue = i }));
            // Without the page the board waits.
            board.SetValue(WatchBoard.SecurityDataListProperty, rows);
            Assert.Null(board.SecurityDataList);

            board.PageInfo = new SecurityPageInfo { Name = "HS_INDEX_PAGE" };
            board.SetValue(WatchBoard.SecurityDataListProperty, rows);
            Assert.Equal(20, board.SecurityDataList.Count);
            Assert.Equal(new object[] { 20, 21 }, board.SecondSecurityDataList.Select(r => r.FieldValue));
            Assert.True(board.IsVisibleSecondData);

            var pushed = new SecurityWatchData { FieldValue = 99 };
            rows[21] = pushed;
            Assert.Same(pushed, board.SecondSecurityDataList[1]);
            rows[3] = pushed;
            Assert.Same(pushed, board.SecurityDataList[3]);
        }

        [AvaloniaFact]
        public void FinancePanel_SectionsShowForTheirLists_HongKongHidesTheReportButtons()
        {
            using var _ = ColourScheme();
            var panel = new FinancePanel { PageInfo = new SecurityPageInfo { Name = "HK_PAGE" } };
            var one = new ObservableCollection<SecurityWatchData> { new() };
            var data = new FinanceData
            {
                CoreInterpretations = new() { new CoreInterpretationData("估值", true, "低估") },
                StandardList = one, ProfitList = one, DebtList = one, CashList = new(),
                Security = new Security("USHA600000"),
            };
            panel.SetValue(FinancePanel.FinanceDatasProperty, data);
            Assert.Same(data, panel.FinanceDatas);
            Assert.True(panel.IsCoreVisible && panel.IsStandardVisible && panel.IsTuJieButtonVisible);
            Assert.False(panel.IsFinanceTableVisible);
            Assert.False(panel.IsTitleButtonVisible);

            panel.PageInfo = new SecurityPageInfo { Name = "HS_PAGE" };
            panel.SetValue(FinancePanel.FinanceDatasProperty, new FinanceData { Security = new Security("UHKM00700") });
            Assert.True(panel.IsTitleButtonVisible);
            Assert.False(panel.IsCoreVisible || panel.IsTuJieButtonVisible);
        }

        [AvaloniaFact]
        public void WatchListRow_FlashesGreenOnAFall_RedOnARise_NotOnATinyMove()
        {
            using var _ = ColourScheme();
            var row = new WatchListItem { SecurityName = "浦发银行", Code = "600000", Latest = new Price(10, 2), Rise = new Price(0, 2) };
            var window = new Window { Content = row };
            window.Show();
            Avalonia.Media.Color? Flash()
            {
                Avalonia.Headless.AvaloniaHeadlessPlatform.ForceRenderTimerTick();
                Avalonia.Threading.Dispatcher.UIThread.RunJobs();
                return (row.Background as Avalonia.Media.IGradientBrush)?.GradientStops[^1].Color;
            }
            row.Latest = new Price(9.9, 2);
            Assert.Equal(Avalonia.Media.Color.Parse("#FF94F0B3"), Flash());
            // A move within 0.00001 starts no flash: the fall one stays.
            row.Latest = new Price(9.900005, 2);
            Assert.Equal(Avalonia.Media.Color.Parse("#FF94F0B3"), Flash());
            row.Latest = new Price(10.01, 2);
            Assert.Equal(Avalonia.Media.Color.Parse("#FFF09494"), Flash());
            window.Close();
        }

        [AvaloniaFact]
        public void PeriodsConfig_AddsACheckedCustomPeriod_ThenReplacesTheSelectedOne()
        {
            using var _ = ColourScheme();
            var config = new IndicatorPeriodsConfig { Periods = new() { new IndicatorPeriod(Periods.five_min, true) } };
            var window = new Window { Content = config };
            window.Show();
            var count = config.FindControl<DrabeTia.UI.Avalonia.Controls.PrivotecSelectableTextBox>("boxCount");
            var unit = config.FindControl<DrabeTia.UI.Avalonia.Controls.PrivotecComboBox>("boxUnit");
            var message = config.FindControl<TextBlock>("txtMsg");
            void Save(string n, string u)
            {
                count.Text = n;
                unit.SelectedItem = u;
                config.FindControl<Button>("btnSave").RaiseEvent(new RoutedEventArgs(Button.ClickEvent));
            }

            // Only the placeholder row at first; refused entries add nothing.
            Assert.Single(config.CustomPeriods);
            Save("7", "分");
            Assert.Equal("保存失败，分钟数应该是5的倍数", message.Text);
            Save("5", "分");
            Assert.Equal("保存失败，已有该周期", message.Text);
            Save("300", "日");
            Assert.Equal("保存失败,周期数应该在1~240之间", message.Text);

            Save("10", "分");
            Assert.Equal("保存成功", message.Text);
            var added = Assert.Single(config.CustomPeriods, p => p.Period.IsCustom && p.Period.GetRealId() != DrabeTia.Util.PeriodExtension.CustomSignId);
            Assert.Equal((0x3000 + 10, "10分"), (added.Period.GetRealId(), added.Period.name));

            // With the new period selected, saving replaces it.
            config.FindControl<ListBox>("lstPeriod").SelectedItem = added;
            Save("3", "周");
            var replaced = Assert.Single(config.CustomPeriods, p => p.Period.GetRealId() != DrabeTia.Util.PeriodExtension.CustomSignId);
            Assert.Equal("3周", replaced.Period.name);
            window.Close();
        }
    }
}

namespace DrabeTia.Tests
{
    // The chips panel fed the stand-in's daily candles draws the cost distribution and fills its detail box.
    [Collection("DataCenter")]
    public class ChipsWidgetTests : IClassFixture<ChartWidgetsTests.Server>
    {
        private readonly ChartWidgetsTests.Server server;
        public ChipsWidgetTests(ChartWidgetsTests.Server server) => this.server = server;

        [AvaloniaFact]
        public async System.Threading.Tasks.Task ChipsControl_FedDailyCandles_DrawsChipsAndFillsTheCostBands()
        {
            await DataCenterTests.Start(server.Quote);
            var scheme = new ResourceInclude(new Uri("avares://DrabeTia.UI.Avalonia/"))
            { Source = new Uri("avares://DrabeTia.UI.Avalonia/Theme/ColorSchemes/NewColorsDark.xaml") };
            Avalonia.Application.Current.Resources.MergedDictionaries.Add(scheme);
            try
            {
                var security = new Security("USHA600000");
                var fields = new List<QuoteField> { QuoteFields.date_time, QuoteFields.open, QuoteFields.high, QuoteFields.low, QuoteFields.close, QuoteFields.transaction_volume };
                var reply = new CandleReplyDataV2(await DataCenter.Current.RequestCandleV2(security, Periods.day, 0, "0", fields, new RightArgs()), Periods.day);
                var bars = reply.data.Select((d, i) => new SecurityKLineData
                {
                    Index = i + 1, TradingDateTime = DateTime.ParseExact(d[QuoteFields.date_time].ValueAsString(), "yyyyMMdd", null),
                    TradingOpen = d[QuoteFields.open].ValueAsDouble(), TradingHigh = d[QuoteFields.high].ValueAsDouble(),
                    TradingLow = d[QuoteFields.low].ValueAsDouble(), TradingClose = d[QuoteFields.close].ValueAsDouble(),
                    TradingVolume = d[QuoteFields.transaction_volume].ValueAsDouble(),
                }).ToList();
                var chips = new ChipsControl { Security = security, Period = Periods.day, ChipsType = ChipsType.Chips, DrawAreaHeight = 300, SelectTime = bars[^1].TradingDateTime };
                var window = new Window { Width = 180, Height = 400, Content = chips };
                window.Show();
                chips.DisplayKLineDatas = new TradingKLineData { Security = security, KLineDatas = bars, MaxPrice = bars.Max(b => b.TradingHigh), MinPrice = bars.Min(b => b.TradingLow) };
                int Rise() => OxyPlotRendererTests.CountPixels(window, 0xFF, 0x3B, 0x3B);
                for (int i = 0; i < 100 && Rise() == 0; i++)
                {
                    await System.Threading.Tasks.Task.Delay(20);
                    Avalonia.Threading.Dispatcher.UIThread.RunJobs();
                }
                // Full-colour chips (the outstanding shares come with the candles): below the close in the rise colour, above it in the fall colour.
                Assert.True(Rise() > 20);
                Assert.True(OxyPlotRendererTests.CountPixels(window, 0x1E, 0xC8, 0x5A) > 20);

                // The detail box: 90% band around the 70% band around the average cost.
                var link = Avalonia.LogicalTree.LogicalExtensions.GetLogicalDescendants(chips).OfType<TextBlock>().Single(t => t.Text == "筹码分布详细信息");
                link.RaiseEvent(new Avalonia.Input.PointerPressedEventArgs(link, new Avalonia.Input.Pointer(0, Avalonia.Input.PointerType.Mouse, true), window, default, 0,
                    new Avalonia.Input.PointerPointProperties(Avalonia.Input.RawInputModifiers.LeftMouseButton, Avalonia.Input.PointerUpdateKind.LeftButtonPressed), Avalonia.Input.KeyModifiers.None));
                double Value(string name) => double.Parse(Avalonia.LogicalTree.LogicalExtensions.GetLogicalDescendants(chips).OfType<TextBlock>().Single(t => t.Name == name).Text);
                Assert.Equal(bars[^1].TradingDateTime.ToString("yyyy/MM/dd"), Avalonia.LogicalTree.LogicalExtensions.GetLogicalDescendants(chips).OfType<TextBlock>().Single(t => t.Name == "dateTime").Text);
                var band = new[] { Value("min90"), Value("min70"), Value("averageCost"), Value("max70"), Value("max90") };
                Assert.Equal(band.OrderBy(v => v), band);
                Assert.True(band[0] < band[4] && band[0] >= bars.Min(b => b.TradingLow) && band[4] <= bars.Max(b => b.TradingHigh));
                window.Close();
            }
            finally
            {
                Avalonia.Application.Current.Resources.MergedDictionaries.Remove(scheme);
            }
        }

        // A click on another mode button takes that button's mode, though the button it replaces reports its uncheck after it.
        [AvaloniaFact]
        public void ChipsControl_ClickOnAnotherModeButton_TakesThatMode()
        {
            // The flame and activity choices are reported with the time and theme a login sets.
            Privotec.Cbas.CbasData.OpTime ??= () => 0;
            Privotec.Cbas.CbasData.ThemeType ??= () => "dark";
            var chips = new ChipsControl { ChipsType = ChipsType.Chips };
            var window = new Window { Width = 180, Height = 400, Content = chips };
            window.Show();
            foreach (var (name, mode) in new[] { ("radioFlame", ChipsType.Flame), ("radioActivity", ChipsType.Activity), ("radioChips", ChipsType.Chips) })
            {
                // Checked as a click checks it.
                Avalonia.LogicalTree.LogicalExtensions.GetLogicalDescendants(chips).OfType<Avalonia.Controls.Primitives.ToggleButton>().Single(b => b.Name == name)
                    .SetCurrentValue(Avalonia.Controls.Primitives.ToggleButton.IsCheckedProperty, true);
                Assert.Equal(mode, chips.ChipsType);
            }
            window.Close();
        }

        // A panel taken off its window is not kept alive by its own property handlers.
        [AvaloniaFact]
        public void ChipsControl_TakenOffItsWindow_IsCollected()
        {
            var window = new Window { Width = 180, Height = 400 };
            window.Show();
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            WeakReference Shown()
            {
                var chips = new ChipsControl();
                window.Content = chips;
                Avalonia.Threading.Dispatcher.UIThread.RunJobs();
                return new WeakReference(chips);
            }
            var shown = Shown();
            window.Content = null;
            Avalonia.Threading.Dispatcher.UIThread.RunJobs();
            window.Close();
            GC.Collect();
            GC.WaitForPendingFinalizers();
            GC.Collect();
            Assert.False(shown.IsAlive);
        }
    }
}
