using Avalonia;
using Avalonia.Headless;
using Avalonia.Headless.XUnit;
using Avalonia.Input;
using Avalonia.Markup.Xaml.Styling;
using Avalonia.VisualTree;
using DrabeTia.Page;
using DrabeTia.Page.Controller;
using DrabeTia.Page.ViewModels;
using DrabeTia.Widgets;
using Privotec.Core;
using Xunit;
using static DrabeTia.Tests.TestSupport;

namespace DrabeTia.Tests
{
    // The quote page's boards in the main window a B2C login opens: key data (关键数据) by the
    // page of the security's market, the left watch list, chips, news, the cross-line labels.
    [Collection("DataCenter")]
    public class QuoteBoardTests : IClassFixture<MvvmAppTests.Servers>, IDisposable
    {
        private readonly MvvmAppTests.Servers servers;
        public QuoteBoardTests(MvvmAppTests.Servers servers) => this.servers = servers;
        public void Dispose() => TestSupport.CloseWindows();

        // 关键数据: the page of the security's market picks the key-data strategy; an index shows its
        // rise and fall counts on the index page's second list.
        [AvaloniaFact]
        public async Task WatchBoardShowsTheKeyDataOfTheMarketsPage()
        {
            var window = await PageJobsTests.Open(servers);
            await QuotePageTests.ShowQuotePage(new Security("USHA600000"));
            WatchBoard Board() => window.GetVisualDescendants().OfType<WatchBoard>().SingleOrDefault(b => b.IsEffectivelyVisible);
            await Until(() => Board()?.SecurityDataList?.Count > 0);
            Assert.Equal("1", Board().PageInfo.Identity);
            // the rates the strategy formats with a percent sign
            var text = new DrabeTia.UI.Avalonia.PrivotecConvers.FieldValueTextConver();
            Assert.All(new[] { QuoteFields.turnover_rate, QuoteFields.amplitude, QuoteFields.real_turnover_rate },
                f => Assert.EndsWith("%", (string)text.Convert(Board().SecurityDataList.Single(d => d.FieldInfo == f), typeof(string), null, null)));

            await QuotePageTests.ShowQuotePage(new Security("USHI1A0001"));
            await Until(() => Board()?.PageInfo?.Name == "HS_INDEX_PAGE" && Board().SecondSecurityDataList?.Count == 2);
            Assert.Equal(20, Board().SecurityDataList.Count);
            await Until(() => Board().SecurityDataList.Any(d => d.FieldInfo == QuoteFields.BUYMONEY5));
            Assert.DoesNotContain(Board().SecurityDataList, d => d.DisplayName.All(char.IsAsciiLetterOrDigit));
        }

        // The left watch list (the page's SecurityListWidget) lists the securities the quote page was
        // opened from, priced by the quote stand-in (also when shown again after another page, where
        // PageDown moves along it); the news list under the chart shows the security's news.
        [AvaloniaFact]
        public async Task LeftWatchListAndNewsShowTheirData()
        {
            var tabs = new StyleInclude(new Uri("avares://DrabeTia.UI.Avalonia/")) { Source = new Uri("avares://DrabeTia.UI.Avalonia/Theme/StylesEx/PrivotecTabControl.xaml") };
            Application.Current.Styles.Add(tabs);
            try
            {
                var window = await PageJobsTests.Open(servers);
                await QuotePageTests.ShowQuotePage(new Security("USHA600000"));
                // shown again after another page
                bool Listed() => window.GetVisualDescendants().OfType<SecurityListWidget>().Any();
                await Until(Listed);
                MainController.Instance.NavigateTo((int)PageConstant.NavigateInX.HK);
                await Until(() => !Listed());
                await QuotePageTests.ShowQuotePage(new Security("USHA600000"));
                var lists = MainController.Instance.MainViewModel.QuoteViewModel.SecurityListViewModel;
                lists.SetWatchList(new SortedCollectionReplyData(new List<Security> { new("USHA600000"), new("USHA600519") }, 2), Blocks.iWencai, new Security("USHA600000"));
                lists.SelectedIndex = 0;
                await Until(() => window.GetVisualDescendants().OfType<WatchListBox>().Any(b => b.IsEffectivelyVisible && b.DataContext == lists.OtherWatchListBoxViewModel)
                    && lists.OtherWatchListBoxViewModel.WatchList?.Any(w => w.Name == "贵州茅台") == true);

                var news = MainController.Instance.MainViewModel.QuoteViewModel.InfomationViewModel;
                await Until(() => news.StockInfoList?.Any(n => n.Title == "浦发银行召开股东大会") == true);
                // PageDown shows the list's next security
                window.KeyPressQwerty(PhysicalKey.PageDown, RawInputModifiers.None);
                Assert.Equal("USHA600519", MainController.Instance.MainViewModel.QuoteViewModel.Security?.ToString());
            }
            finally
            {
                Application.Current.Styles.Remove(tabs);
            }
        }

        // PageDown and PageUp with empty favourites in the left list leave the quote page on its
        // security.
        [AvaloniaFact]
        public async Task PageKeysOnAnEmptyLeftListKeepTheSecurity()
        {
            var window = await PageJobsTests.Open(servers);
            // the account's favourites come back afterwards, for the tests after this one
            var self = MainController.Instance.SelfStock;
            var kept = self.SelfSecuities.ToList();
            self.RemoveRange(kept);
            try
            {
                await QuotePageTests.ShowQuotePage(new Security("USHA600519"));
                await Until(() => window.GetVisualDescendants().OfType<SecurityListWidget>().Any());
                window.KeyPressQwerty(PhysicalKey.PageDown, RawInputModifiers.None);
                window.KeyPressQwerty(PhysicalKey.PageUp, RawInputModifiers.None);
                Assert.Equal("USHA600519", MainController.Instance.MainViewModel.QuoteViewModel.Security?.ToString());
            }
            finally
            {
                self.AddRange(kept, false);
            }
        }

        // Cross line: a pointer over the trend chart's price pane labels the line with a price
        // inside the pane's range and its change against the previous close.
        [AvaloniaFact]
        public async Task CrossLineLabelsThePriceUnderThePointer()
        {
            var window = await PageJobsTests.Open(servers);
            await QuotePageTests.ShowQuotePage(new Security("USHA600000"));
            var chart = MainController.Instance.MainViewModel.QuoteViewModel.ChartAndCrossLineMaskViewModel;
            await Until(() => chart.TradingTrendDatas?.PointDatas.Count > 0);
            var plot = window.GetVisualDescendants().OfType<OxyPlot.Avalonia.Plot>().Single(p => p.Name == "TrendMain" && p.IsEffectivelyVisible);
            var at = plot.TranslatePoint(new Point(plot.Bounds.Width / 2, plot.Bounds.Height / 2), window).Value;
            window.MouseDown(at, MouseButton.Left);
            window.MouseUp(at, MouseButton.Left);
            await Until(() =>
            {
                window.MouseMove(at += new Point(0, 1));
                return double.TryParse(chart.LeftSliderText, out _);
            });
            var price = double.Parse(chart.LeftSliderText);
            Assert.Same(chart.TradingTrendDatas, window.GetVisualDescendants().OfType<SecurityTrendChart>().Single(c => c.IsEffectivelyVisible).TradingTrendDatas);
            Assert.InRange(price, plot.Axes[0].Minimum, plot.Axes[0].Maximum);
            Assert.EndsWith("%", chart.RightSliderText);
            Assert.DoesNotContain("NaN", chart.RightSliderText);
        }

        // Chips: switched on over the day K-line, the page's chips panel gets the chart's candles
        // (from the quote stand-in) to draw the cost distribution of.
        [AvaloniaFact]
        public async Task ChipsPanelGetsTheDayCandles()
        {
            var window = await PageJobsTests.Open(servers);
            await QuotePageTests.ShowQuotePage(new Security("USHA600000"));
            var quote = MainController.Instance.MainViewModel.QuoteViewModel;
            DrabeTia.Page.Pages.PageLayout layout = null;
            await Until(() => (layout = window.GetVisualDescendants().OfType<DrabeTia.Page.Pages.PageLayout>().FirstOrDefault(l => l.IsEffectivelyVisible)) != null);
            layout.SwitchPeriodCommand.Execute(Periods.day).Subscribe();
            quote.IsVisibleChips = true;
            try
            {
                await Until(() => window.GetVisualDescendants().OfType<ChipsControl>().Any(c => c.IsEffectivelyVisible
                    && c.DisplayKLineDatas?.Security?.ToString() == "USHA600000" && c.DisplayKLineDatas.KLineDatas?.Count > 0));
            }
            finally
            {
                quote.IsVisibleChips = false;
                layout.SwitchPeriodCommand.Execute(Periods.trend).Subscribe();
            }
        }

        // A left list grown until all its rows fit and then shrunk again scrolls over the rows that
        // no longer fit (30 securities in 10 rows: 20).
        [AvaloniaFact]
        public async Task LeftListScrollsAgainAfterGrowingAndShrinking()
        {
            await PageJobsTests.Open(servers);
            var list = new WatchListBoxViewModel();
            list.InitWatchList(Enumerable.Range(0, 30).Select(i => new Security("USHA6000" + i.ToString("00"))).ToList(), Blocks.iWencai, null);
            list.BoundsChangedHandler(new Rect(0, 0, 200, 57 * 40));
            Assert.Equal(0, list.ScrollMaximum);
            list.BoundsChangedHandler(new Rect(0, 0, 200, 57 * 10));
            Assert.Equal(20, list.ScrollMaximum);
        }
    }
}
