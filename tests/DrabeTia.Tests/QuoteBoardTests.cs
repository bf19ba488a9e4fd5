using Avalonia.Headless.XUnit;
using Avalonia.VisualTree;
using DrabeTia.Page;
using DrabeTia.Page.Controller;
using DrabeTia.Widgets;
using Privotec.Core;
using Xunit;
using static DrabeTia.Tests.TestSupport;

namespace DrabeTia.Tests
{
    // The quote page's boards (J10) in the main window a B2C login opens: key data (关键数据) by the
    // page of the security's market, the left watch list, chips, news, the cross-line labels.
    [Collection("DataCenter")]
    public class QuoteBoardTests : IClassFixture<MvvmAppTests.Servers>, IDisposable
    {
        private readonly MvvmAppTests.Servers servers;
        public QuoteBoardTests(MvvmAppTests.Servers servers) => this.servers = servers;
        public void Dispose() => TestSupport.CloseWindows();

        static async Task ShowQuotePage(string security)
        {
            // as the elf does: the security first, then the page (built on its first showing)
            await MainController.Instance.SwitchSecurity(new Security(security));
            MainController.Instance.NavigateTo((int)PageConstant.NavigateInX.Quote);
            await Until(() => MainController.Instance.MainViewModel.QuoteViewModel.Security?.ToString() == security);
        }

        // 关键数据: the page of the security's market picks the key-data strategy; an index shows its
        // rise and fall counts on the index page's second list.
        [AvaloniaFact]
        public async Task WatchBoardShowsTheKeyDataOfTheMarketsPage()
        {
            var window = await PageJobsTests.Open(servers);
            await ShowQuotePage("USHA600000");
            WatchBoard Board() => window.GetVisualDescendants().OfType<WatchBoard>().SingleOrDefault(b => b.IsEffectivelyVisible);
            await Until(() => Board()?.SecurityDataList?.Count > 0);
            Assert.Equal("1", Board().PageInfo.Identity);

            await ShowQuotePage("USHI1A0001");
            await Until(() => Board()?.PageInfo?.Name == "HS_INDEX_PAGE" && Board().SecondSecurityDataList?.Count == 2);
            Assert.Equal(20, Board().SecurityDataList.Count);
        }
    }
}
