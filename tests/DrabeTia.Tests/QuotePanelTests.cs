using Avalonia.Controls;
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
    // The handicap panels at the right of the security quote page in the main window a B2C
    // login opens: fund flow, finance, stock gene, constituents, market change, turnover, HK prompt.
    [Collection("DataCenter")]
    public class QuotePanelTests : IClassFixture<MvvmAppTests.Servers>, IDisposable
    {
        private readonly MvvmAppTests.Servers servers;
        public QuotePanelTests(MvvmAppTests.Servers servers) => this.servers = servers;
        public void Dispose() => TestSupport.CloseWindows();

        private async Task<Window> Show(string security)
        {
            var window = await PageJobsTests.Open(servers);
            await QuotePageTests.ShowQuotePage(new Security(security));
            return window;
        }

        private static T Panel<T>(Window window) where T : Avalonia.Visual
            => window.GetVisualDescendants().OfType<T>().FirstOrDefault(p => p.IsEffectivelyVisible);

        // 资金: a share's handicap offers the fund tab; shown, the panel splits today's trades by size.
        [AvaloniaFact]
        public async Task FundTabShowsTheMainFundFlowOfAShare()
        {
            var window = await Show("USHA600000");
            var handicap = MainController.Instance.MainViewModel.QuoteViewModel.HandicapViewModel;
            await Until(() => handicap.IsMainFundVisible && handicap.IsFinanceTabVisible && handicap.IsStackGeneVisible);
            handicap.SelectedIndex = 1;
            await Until(() => Panel<MainFunds>(window)?.LstInOutflows?.Count == 4);
            var flows = Panel<MainFunds>(window).LstInOutflows;
            Assert.True(flows.Sum(f => f.Inflow + f.Outflow) > 0);
            handicap.SelectedIndex = 0; // the tab is remembered per market; the other tests show 盘口
        }
    
        // 财务: the finance tab of a share shows its main indicators and its report tables, each row
        // under its name (not the field's code).
        [AvaloniaFact]
        public async Task FinanceTabShowsTheReportsOfAShare()
        {
            var window = await Show("USHA600036");
            var handicap = MainController.Instance.MainViewModel.QuoteViewModel.HandicapViewModel;
            await Until(() => handicap.IsFinanceTabVisible);
            handicap.SelectedIndex = 2;
            await Until(() => Panel<FinancePanel>(window) is { IsStandardVisible: true, IsFinanceTableVisible: true, FinanceDatas.StandardList.Count: > 2 });
            var data = Panel<FinancePanel>(window).FinanceDatas;
            Assert.DoesNotContain(data.StandardList.Concat(data.ProfitList).Concat(data.DebtList).Concat(data.CashList), r => r.DisplayName.All(char.IsAsciiLetterOrDigit));
            handicap.SelectedIndex = 0;
        }
    
        // 股性: the stock gene tab of a share counts its limit-ups over the trade days of a year.
        [AvaloniaFact]
        public async Task StockGeneTabShowsTheLimitUpsOfAShare()
        {
            var window = await Show("USHA600519");
            var handicap = MainController.Instance.MainViewModel.QuoteViewModel.HandicapViewModel;
            await Until(() => handicap.IsStackGeneVisible);
            handicap.SelectedIndex = 3;
            await Until(() => Panel<StockGene>(window)?.Gene is { Name: "(贵州茅台)" });
            Assert.StartsWith("(", Panel<StockGene>(window).Gene.DateLimitsStr);
            handicap.SelectedIndex = 0;
        }
    
        // 沪深指数: the index page's handicap shows the two markets' turnover and the market changes.
        [AvaloniaFact]
        public async Task IndexPageShowsTheTurnoverAndTheMarketChanges()
        {
            var window = await Show("USHI1A0001");
            await Until(() => Panel<TurnoverBoard>(window)?.Turnover is { Length: > 0 } && Panel<MarketChangeBoard>(window)?.MarketChangeDatas?.Count > 0);
            Assert.Null(Panel<BidAskBoard>(window));
        }

        // 成分股: a sector's page lists the members of its block.
        [AvaloniaFact]
        public async Task SectorPageListsItsConstituents()
        {
            var window = await Show("URFI881155");
            await Until(() => Panel<ConstituentStockBoard>(window)?.Count == 3);
        }
    }
}
