using Avalonia.Controls;
using Avalonia.Headless.XUnit;
using Avalonia.Interactivity;
using Avalonia.VisualTree;
using DrabeTia.Page;
using DrabeTia.Page.Controller;
using DrabeTia.UI.Avalonia.Controls;
using DrabeTia.Widgets;
using Privotec.Core;
using DrabeTia.Page.ViewModels;
using Xunit;

using static DrabeTia.Tests.TestSupport;

namespace DrabeTia.Tests
{
    // The market pages: a title tag shows the page, its controls enter the visual tree,
    // which marks them visible and starts their refresh, and the data the quote stand-in computed
    // reaches the page's view models.
    [Collection("DataCenter")]
    public class PageMarketTests : IClassFixture<MvvmAppTests.Servers>, IDisposable
    {
        private readonly PageJobsTests jobs;
        private readonly MvvmAppTests.Servers servers;
        public PageMarketTests(MvvmAppTests.Servers servers) => (jobs, this.servers) = (new PageJobsTests(servers), servers);
        public void Dispose() => TestSupport.CloseWindows();

        // The grids' data grid template (its horizontal scroll bar gives the columns to request), as App.axaml includes it.
        static readonly Uri DataGridStyle = new("avares://DrabeTia.UI.Avalonia/Theme/Styles/DataGrid.xaml");
        async Task<DrabeTia.Page.Views.MainWindow> Open()
        {
            var styles = Avalonia.Application.Current.Styles;
            if (!styles.OfType<Avalonia.Markup.Xaml.Styling.StyleInclude>().Any(i => i.Source == DataGridStyle))
                styles.Add(new Avalonia.Markup.Xaml.Styling.StyleInclude(DataGridStyle) { Source = DataGridStyle });
            return await jobs.Open();
        }

        // The 新用户福利 dialog's table shows a row for each recommendation.
        [AvaloniaFact]
        public async Task NewUserRecommendationsShowInTheTable()
        {
            await Open();
            var view = new DrabeTia.Page.Views.NewUserRecommendView();
            await ((NewUserRecommendViewModel)view.DataContext).GetDataResult();
            view.Show();
            view.UpdateLayout();
            Assert.Equal(3, view.GetVisualDescendants().OfType<DataGridRow>().Count(r => r.Bounds.Height > 0));
        }


        // Showing 沪深京 starts the panorama's refresh (which no longer throws on its unset
        // charts) and its charts get the stand-in's trend of their default indexes.
        [AvaloniaFact]
        public async Task HsPanoramaShownStartsItsRefresh()
        {
            await Open();
            var main = MainController.Instance.MainViewModel;
            var page = main.ChinesePageViewModel.HsPanoramaPageViewModel;
            Exception thrown = null;
            using var _ = page.SelfRefershDataCommand.ThrownExceptions.Subscribe(e => thrown = e);
            main.SelectedTabIndex = (int)PageConstant.NavigateInX.AShares;
            await Until(() => thrown != null || page.RightChartAndCrossLineMaskViewModel.TradingTrendDatas is { IsBad: false });
            Assert.Null(thrown);
            Assert.Equal("USZI399001", page.RightChartAndCrossLineMaskViewModel.TradingTrendDatas.Security.ToString());
        }
    
        static int Rows(DrabeTia.Page.ViewModels.SecurityGridViewModel grid) => grid.VirtualTable.Count(r => r?.Identity is { } s && s.IsGood());

        // The 港股 tag shows the HK grid, which fills from the stand-in's HK securities.
        [AvaloniaFact]
        public async Task HkPageFillsItsGrid()
        {
            await Open();
            var main = MainController.Instance.MainViewModel;
            var grid = main.HKPageViewModel.HkSecurityGridViewModel;
            main.SelectedTabIndex = (int)PageConstant.NavigateInX.HK;
            await Until(() => Rows(grid) > 0);
            Assert.Contains(grid.VirtualTable, r => r?.Identity?.ToString() == "UHKM00700");
        }
    
        // The 期货 tag, then its 上海黄金 tab, shows the gold grid with the stand-in's gold block.
        [AvaloniaFact]
        public async Task GoldFuturesPageFillsItsGrid()
        {
            await Open();
            var main = MainController.Instance.MainViewModel;
            main.SelectedTabIndex = (int)PageConstant.NavigateInX.Futures;
            main.FuturesPageViewModel.FuturesPageSelectedIndex = main.FuturesPageViewModel.FuturesSecondPageNameKeys.Count - 1;
            var grid = main.FuturesPageViewModel.ShangHaiGoldPageViewModel.SecurityGridViewModel;
            await Until(() => Rows(grid) > 0);
            Assert.Contains(grid.VirtualTable, r => r?.Identity?.ToString() == "USGEAu9999");
        }

        // The 期货 tag, then its 上能源 tab, lists the energy exchange's (UCTF) contracts by kind.
        [AvaloniaFact]
        public async Task ShangNengFuturesPageFillsItsGrid()
        {
            await Open();
            var main = MainController.Instance.MainViewModel;
            main.SelectedTabIndex = (int)PageConstant.NavigateInX.Futures;
            main.FuturesPageViewModel.FuturesPageSelectedIndex = main.FuturesPageViewModel.FuturesSecondPageNameKeys.IndexOf(SecondPageNamekeys.ShangNengFuturesPage);
            await Until(() => main.FuturesPageViewModel.ShangNengFuturesPageViewModel?.SecurityGridWidgetViewModel is { } grid && Rows(grid) > 0);
            Assert.All(main.FuturesPageViewModel.ShangNengFuturesPageViewModel.SecurityGridWidgetViewModel.VirtualTable.Where(r => r?.Identity is { } s && s.IsGood()), r => Assert.StartsWith("UCTF", r.Identity.ToString()));
        }

        // The 期货 tag, then its 行业分类 tab: the plates its view model loads become the page's tags,
        // the first one selected for the grid.
        [AvaloniaFact]
        public async Task HangYeFuturesPageShowsThePlatesAsTags()
        {
            await Open();
            var main = MainController.Instance.MainViewModel;
            main.SelectedTabIndex = (int)PageConstant.NavigateInX.Futures;
            main.FuturesPageViewModel.FuturesPageSelectedIndex = main.FuturesPageViewModel.FuturesSecondPageNameKeys.IndexOf(SecondPageNamekeys.HangYeFuturesPage);
            await Until(() => main.FuturesPageViewModel.HangYeFuturesPageViewModel?.InitHangYeBarHandle != null);
            main.FuturesPageViewModel.HangYeFuturesPageViewModel.InitHangYeBarHandle(new List<string> { "贵金属", "农产品" });
            Assert.Equal("贵金属", main.FuturesPageViewModel.HangYeFuturesPageViewModel.SecurityGridWidgetViewModel.CurrentTitle);
        }

        // The main contracts and the plates load on a later call after the service first gave an
        // empty answer (its host reached without the proxy, where it doesn't resolve).
        [Fact]
        public async Task MainContractsAndPlatesLoadAfterAnEmptyAnswer()
        {
            TestSupport.StartWebProxy();
            var proxy = (System.Net.WebProxy)HttpClient.DefaultProxy;
            var bypass = proxy.BypassList;
            var contracts = new MainContractClass();
            proxy.BypassList = new[] { @"ftapi\.futures\.example" };
            try
            {
                Assert.Empty(await contracts.GetCacheMainContractSecutiry());
                Assert.Empty(await contracts.GetMainIndustryToVarietyAsync());
            }
            finally
            {
                proxy.BypassList = bypass;
            }
            Assert.NotEmpty(await contracts.GetCacheMainContractSecutiry());
            Assert.NotEmpty(await contracts.GetMainIndustryToVarietyAsync());
        }

        static bool Filled(DrabeTia.Page.ViewModels.SecurityGridViewModel grid, Privotec.Core.Field field)
            => grid.VirtualTable.Any(r => r?.SecurityDataGridColumns.Any(c => c.FieldInfo?.FieldID == field.FieldID && c.FieldValue is string v && v != "--") == true);

        // The panorama's rank grids get the large-order (DDE) and 5-minute speed fields the
        // stand-in computes from the trades.
        [AvaloniaFact]
        public async Task HsPanoramaRanksShowOrderFlowAndSpeedFields()
        {
            await Open();
            var main = MainController.Instance.MainViewModel;
            var page = main.ChinesePageViewModel.HsPanoramaPageViewModel;
            main.SelectedTabIndex = (int)PageConstant.NavigateInX.AShares;
            await Until(() => Filled(page.RankGridViewModelByDDE, Privotec.Core.QuoteFields.DDE_MONEY)
                && Filled(page.RankGridViewModelByMinuteIncrease, Privotec.Core.QuoteFields.BLOCK_ACCER));
        }

        // The panorama's index grid gets the year-to-date rise (NCZJ) from the stand-in, and it
        // and the 5-minute speed rank head those columns with names, not field codes.
        [AvaloniaFact]
        public async Task HsPanoramaIndexGridShowsNamedYearToDateRise()
        {
            await Open();
            var main = MainController.Instance.MainViewModel;
            var page = main.ChinesePageViewModel.HsPanoramaPageViewModel;
            main.SelectedTabIndex = (int)PageConstant.NavigateInX.AShares;
            await Until(() => Filled(page.BlockDataGridViewModel, Privotec.Core.QuoteFields.NCZJ));
            Assert.DoesNotContain(page.BlockDataGridViewModel.DisplayQuoteFields.Concat(page.RankGridViewModelByMinuteIncrease.DisplayQuoteFields), f => f.BindDisplayName is "NCZJ" or "BLOCK_ACCER");
        }

        // The panorama's 涨停个股 grid lists the shares the statistics service (V3, which the
        // passport of ./run.sh names) selects at their board's limit, with their limit-up state:
        // live trades keep the stand-in's sealed share (中原证券) there.
        [AvaloniaFact]
        public async Task HsPanoramaLimitUpGridListsTheSealedShare()
        {
            for (var i = 0; i < 100; i++)
                servers.Quote.Step();
            await Open();
            Privotec.Core.DataCenter.Current.ServerGroupsV3 = new List<Privotec.Core.Protocols.DataServerGroup> { new() { HostOrIp = "127.0.0.1", Port = (ushort)servers.Quote.Port } };
            await Privotec.Core.DataCenter.Current.TryStartAsync();
            var main = MainController.Instance.MainViewModel;
            var grid = main.ChinesePageViewModel.HsPanoramaPageViewModel.ZtSecurityDataGridViewModel;
            main.SelectedTabIndex = (int)PageConstant.NavigateInX.AShares;
            await Until(() => Filled(grid, Privotec.Core.QuoteFields.security_name) && Filled(grid, Privotec.Core.QuoteFields.RiseLimitState));
            Assert.Equal("USHA601375", grid.VirtualTable[0].Identity.ToString());
        }

        // 沪深板块 lists the index sectors; the selected one's members fill the lower grid and its count.
        [AvaloniaFact]
        public async Task ShszPlateShowsTheMembersOfTheSelectedSector()
        {
            await Open();
            var main = MainController.Instance.MainViewModel;
            var plate = main.ChinesePageViewModel.ShszPlatePageViewModel;
            main.SelectedTabIndex = (int)PageConstant.NavigateInX.AShares;
            main.ChinesePageViewModel.ChineseMarketPageSelectedIndex = 2;
            await Until(() => plate.SecuritiesCount > 0 && Rows(plate.DetailedViewModel) == plate.SecuritiesCount);
            Assert.Contains(plate.DetailedViewModel.VirtualTable, r => r?.Identity?.ToString() is "USHA600519" or "USZA000858" or "USHA688981" or "USZA300750");
        }

        // A tag of 全部A股 clicked filters the grid to its block; a block the elf chose (61)
        // takes the tags' highlight.
        [AvaloniaFact]
        public async Task AllASharesTagFiltersTheGrid_AndTheElfsBlockIsHighlighted()
        {
            var window = await Open();
            var main = MainController.Instance.MainViewModel;
            var page = main.ChinesePageViewModel.AllAStockPageViewModel;
            main.SelectedTabIndex = (int)PageConstant.NavigateInX.AShares;
            main.ChinesePageViewModel.ChineseMarketPageSelectedIndex = 1;
            List<PrivotecTag> tags = null;
            await Until(() => (tags = window.GetVisualDescendants().OfType<ThridBlockWidget>().SingleOrDefault(w => w.IsEffectivelyVisible)?.GetVisualDescendants().OfType<PrivotecTag>().ToList())?.Count > 0);
            tags.Single(t => (string)t.Content == "深市A股").RaiseEvent(new RoutedEventArgs(Button.ClickEvent));
            Assert.Equal(Blocks.sz_a, page.ChineseSecurityGridViewModel.RequestBlock);
            page.SelectedThridBlock(Blocks.sh_a);
            Assert.Equal(new[] { "沪市A股" }, tags.Where(t => t.IsChecked == true).Select(t => (string)t.Content));
        }

        // The futures panorama's 原油 panel fills from its local contract list (sc9999 and the
        // two foreign crude contracts), and the 境外 panel gets the futures rise the stand-in computes.
        [AvaloniaFact]
        public async Task FuturesPanoramaFillsCrudeAndForeignPanels()
        {
            await Open();
            var main = MainController.Instance.MainViewModel;
            var page = main.FuturesPageViewModel.FuturePanoramaPageViewModel;
            main.SelectedTabIndex = (int)PageConstant.NavigateInX.Futures;
            main.FuturesPageViewModel.FuturesPageSelectedIndex = 0;
            await Until(() => Rows(page.OilFutureGridViewMode) == 3 && Filled(page.ForeignFutureGridViewMode, Privotec.Core.QuoteFields.futures_rise_percentage));
            Assert.Contains(page.OilFutureGridViewMode.VirtualTable, r => r?.Identity?.ToString() == "UYLFBRN0Y");
        }

        // The bonds, fund and REITs pages open on their view models and fill their first
        // grid from the stand-in's convertible bond, ETF and REIT.
        [AvaloniaFact]
        public async Task BondsFundAndReitsPagesFillTheirGrids()
        {
            await Open();
            var main = MainController.Instance.MainViewModel;
            var pages = new (Avalonia.Controls.Control Page, object Model, DrabeTia.Page.ViewModels.SecurityGridViewModel Grid, string Id)[]
            {
                (new DrabeTia.Page.Pages.BondsPage(), main.BondsPageViewModel, main.BondsPageViewModel.KeZhuanBondsSecurityGridViewModel, "USHD113050"),
                (new DrabeTia.Page.Pages.ETFFundPage(), main.ETFFundPageViewModel, main.ETFFundPageViewModel.JalsavanFundSecurityGridViewModel, "USHJ510300"),
                (new DrabeTia.Page.Pages.ReitsPage(), main.ReitsPageViewModel, main.ReitsPageViewModel.ReitsSecurityGridViewModel, "USHJ508000"),
            };
            foreach (var (page, model, grid, id) in pages)
            {
                var window = new Avalonia.Controls.Window { Content = page, DataContext = model, Width = 900, Height = 600 };
                window.Show();
                try { await Until(() => grid.VirtualTable.Any(r => r?.Identity?.ToString() == id)); }
                finally { window.Close(); }
            }
        }
    }
}
