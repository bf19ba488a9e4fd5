using Avalonia;
using Avalonia.Controls;
using DrabeTia.UI.Avalonia;
using Avalonia.Headless;
using Avalonia.Headless.XUnit;
using Avalonia.Input;
using Avalonia.Markup.Xaml.Styling;
using Avalonia.LogicalTree;
using Avalonia.VisualTree;
using DrabeTia.Page;
using DrabeTia.Page.Controller;
using DrabeTia.Page.Pages;
using DrabeTia.Page.ViewModels;
using DrabeTia.Glue;
using DrabeTia.UI.Avalonia.Controls;
using DrabeTia.Widgets;
using Privotec.Core;
using Privotec.Sdk;
using Xunit;
using static DrabeTia.Tests.TestSupport;

namespace DrabeTia.Tests
{
    // The security quote page and the realtime-analysis popup in the main window that a
    // B2C login opens through MainController.
    [Collection("DataCenter")]
    public class QuotePageTests : IClassFixture<MvvmAppTests.Servers>, IDisposable
    {
        private readonly PageJobsTests page;
        private readonly MvvmAppTests.Servers servers;
        public QuotePageTests(MvvmAppTests.Servers servers) => (page, this.servers) = (new PageJobsTests(servers), servers);
        public void Dispose() => TestSupport.CloseWindows();

        internal static async Task<Security> ShowQuotePage(Security security)
        {
            var main = MainController.Instance.MainViewModel;
            // as the elf does: the security first, then the page (built on its first showing)
            await MainController.Instance.SwitchSecurity(security);
            MainController.Instance.NavigateTo((int)PageConstant.NavigateInX.Quote);
            await Until(() => main.QuoteViewModel.Security?.ToString() == security.ToString());
            return security;
        }

        // The quote page's widgets, started as the page shows them, fill the intraday trend,
        // the trade ticks and the five-level order book of the security from the quote stand-in.
        [AvaloniaFact]
        public async Task QuotePageShowsTheTrendAndTicksOfTheSecurity()
        {
            var window = await page.Open();
            await ShowQuotePage(new Security("USHA600519"));
            await Until(() => window.GetVisualDescendants().OfType<DrabeTia.Widgets.SecurityTrendChart>().Any(c => c.IsEffectivelyVisible));
            foreach (var widget in window.GetVisualDescendants().OfType<PrivotecControl>().Where(c => c.IsEffectivelyVisible).ToList())
                widget.StartRefreshData();
            var quote = MainController.Instance.MainViewModel.QuoteViewModel;
            await Until(() => quote.ChartAndCrossLineMaskViewModel.TradingTrendDatas?.Security?.ToString() == "USHA600519"
                && quote.ChartAndCrossLineMaskViewModel.TradingTrendDatas.PointDatas.Count > 0
                && quote.HandicapViewModel.TradeHistory.QuoteTradingHistoryDatas.Count > 0
                && quote.HandicapViewModel.BidAsk.AskBidData?.BidDatas?.Count == 5);
            // five asks above five bids, the best ask over the best bid
            var book = quote.HandicapViewModel.BidAsk.AskBidData;
            Assert.Equal(5, book.AskDatas.Count);
            Assert.True(book.AskDatas.Last().Price.PriceValue > book.BidDatas.First().Price.PriceValue);
        }

        // History trend: the quote page's request reaches the window through the SDK's callback
        // helper; it reports itself shown, and a switch of the security hides it again.
        [AvaloniaFact]
        public async Task HistoryTrendWindowOpensOnRequest_AndASecuritySwitchHidesIt()
        {
            await page.Open();
            var security = await ShowQuotePage(new Security("USHA600000"));
            var days = new List<DateTime> { DateTime.Today.AddDays(-2), DateTime.Today.AddDays(-1) };
            PrivotecWindow window = null;
            using var opened = Window.WindowOpenedEvent.AddClassHandler<PrivotecWindow>((w, _) => window = w);
            TrendCallBackHelper.Instance.DoShowHistoryTrendWindow(security, days[1], days);
            Assert.True(TrendCallBackHelper.Instance.GetHistoryTrendWindowVisible());
            Assert.StartsWith("历史分时", window.Title);
            Assert.True(window.IsVisible);

            await ShowQuotePage(new Security("USHA600519"));
            await Until(() => !TrendCallBackHelper.Instance.GetHistoryTrendWindowVisible());
            TrendCallBackHelper.Instance.DoHideHistoryTrendWindow();
            Assert.False(window.IsVisible);
        }

        // History trend: the window opens on the day asked for and draws that day's minutes.
        [AvaloniaFact]
        public async Task HistoryTrendWindowDrawsTheTrendOfTheDay()
        {
            await page.Open();
            var security = await ShowQuotePage(new Security("USHA600000"));
            var day = StandIn.Servers.Quote.MarketData.DateOf(servers.Quote.Data.ById["USHA600000"].Day);
            PrivotecWindow window = null;
            using var opened = Window.WindowOpenedEvent.AddClassHandler<PrivotecWindow>((w, _) => window = w);
            TrendCallBackHelper.Instance.DoShowHistoryTrendWindow(security, day, new List<DateTime> { day.AddDays(-1), day });
            Assert.EndsWith(day.ToString("yyyy-MM-dd"), window.Title);
            var chart = ((NewHistoryTrendViewModel)window.GetLogicalDescendants().OfType<PrivotecControl>().First().DataContext).historyTrendDataViewModel;
            await Until(() => chart.TradingTrendDatas?.PointDatas.Count > 0);
            TrendCallBackHelper.Instance.DoHideHistoryTrendWindow();
        }

        // A favourites row jumped to (double-click, Enter), or a security the elf switched to,
        // opens that stock on the quote page, not the one picked in the page's left list before.
        [AvaloniaFact]
        public async Task FavouriteJumpedToOpensThatStock_NotTheOnePickedOnTheLeftBefore()
        {
            var tabs = new StyleInclude(new Uri("avares://DrabeTia.UI.Avalonia/")) { Source = new Uri("avares://DrabeTia.UI.Avalonia/Theme/StylesEx/PrivotecTabControl.xaml") };
            Application.Current.Styles.Add(tabs);
            var window = await page.Open();
            var added = new[] { "USZA000001", "USZA300750", "USHA601375" }.Select(c => new Security(c)).ToList();
            added.ForEach(MainController.Instance.AddStock);
            try
            {
                var quote = MainController.Instance.MainViewModel.QuoteViewModel;
                await ShowQuotePage(new Security("USZA000001"));
                await Until(() => quote.SecurityListViewModel.SelfWatchListBoxViewModel.WatchList.Count == 3);
                // 宁德时代 picked in the left list, then F6 and 平安银行 jumped to
                window.GetVisualDescendants().OfType<NoneKeyListBox>().Single(b => b.ItemCount == 3).SelectedIndex = 1;
                window.KeyPressQwerty(PhysicalKey.F6, RawInputModifiers.None);
                var grid = ((FavouritePageViewModel)window.FindControl<FavouritesPage>("FavouritesPage").DataContext).FavouriteSecurityGridViewModel;
                await Until(() => grid.VirtualTable.Any(r => r.Identity?.ToString() == "USZA000001"));
                grid.SelectionSecurityCommand.Execute(new SetSelectionSecurityEventArgs { Security = new Security("USZA000001") }).Subscribe();
                await grid.JumpToSelectionSecurity();
                Avalonia.Threading.Dispatcher.UIThread.RunJobs();
                Assert.Equal("USZA000001", quote.Security?.ToString());
                // so does the elf's 600519 after F6 again
                window.KeyPressQwerty(PhysicalKey.F6, RawInputModifiers.None);
                await MainController.Instance.SwitchSecurity(new Security("USHA600519"));
                MainController.Instance.NavigateTo((int)PageConstant.NavigateInX.Quote);
                Avalonia.Threading.Dispatcher.UIThread.RunJobs();
                Assert.Equal("USHA600519", quote.Security?.ToString());
            }
            finally
            {
                added.ForEach(s => MainController.Instance.SelfStock.Remove(s));
                Application.Current.Styles.Remove(tabs);
            }
        }

        // The main window's timer asks for the index's tape-reading news, and the latest one
        // pops up as the realtime-analysis box over the main window.
        [AvaloniaFact]
        public async Task RealtimeAnalysisPopsUpTheIndexNews()
        {
            await page.Open();
            PrivotecWindow popup = null;
            using var opened = Window.WindowOpenedEvent.AddClassHandler<PrivotecWindow>((w, _) => { if (w.Title == "实时解盘") popup = w; });
            var elapsed = typeof(DrabeTia.Page.ViewModels.MainViewModel).GetMethod("RealtimeMarketAnalysisTimerElapsed", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
            await Until(() =>
            {
                servers.Quote.Step();
                elapsed.Invoke(MainController.Instance.MainViewModel, new object[] { null, null });
                return popup is { IsVisible: true };
            });
            var box = popup.GetLogicalDescendants().OfType<RealtimeAnalysisBox>().Single();
            Assert.StartsWith("上证指数", box.MessageTitle);
            popup.Close();
        }
    }
}
