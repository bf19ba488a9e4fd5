using Avalonia.Headless.XUnit;
using DrabeTia.Page;
using DrabeTia.Page.Controller;
using Xunit;

namespace DrabeTia.Tests
{
    // The market pages (J11-J13): a title tag shows the page, its controls enter the visual tree,
    // which marks them visible and starts their refresh, and the data the quote stand-in computed
    // reaches the page's view models.
    [Collection("DataCenter")]
    public class PageMarketTests : IClassFixture<MvvmAppTests.Servers>
    {
        private readonly PageJobsTests jobs;
        public PageMarketTests(MvvmAppTests.Servers servers) => jobs = new PageJobsTests(servers);

        static async Task Until(Func<bool> done, int seconds = 20)
        {
            for (var end = DateTime.Now.AddSeconds(seconds); !done(); await Task.Delay(50))
                Assert.True(DateTime.Now < end, "timed out");
        }

        // J11: showing 沪深京 starts the panorama's refresh (which no longer throws on its unset
        // charts) and its charts get the stand-in's trend of their default indexes.
        [AvaloniaFact]
        public async Task HsPanoramaShownStartsItsRefresh()
        {
            await jobs.Open();
            var main = MainController.Instance.MainViewModel;
            var page = main.ChinesePageViewModel.HsPanoramaPageViewModel;
            Exception thrown = null;
            using var _ = page.SelfRefershDataCommand.ThrownExceptions.Subscribe(e => thrown = e);
            main.SelectedTabIndex = (int)PageConstant.NavigateInX.AShares;
            await Until(() => thrown != null || page.RightChartAndCrossLineMaskViewModel.TradingTrendDatas is { IsBad: false });
            Assert.Null(thrown);
            Assert.Equal("USZI399001", page.RightChartAndCrossLineMaskViewModel.TradingTrendDatas.Security.ToString());
        }
    }
}
