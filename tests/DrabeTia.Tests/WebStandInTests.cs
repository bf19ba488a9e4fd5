using System.Net;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Avalonia.Controls;
using Avalonia.Headless.XUnit;
using Avalonia.Interactivity;
using Avalonia.LogicalTree;
using CefNet.Avalonia.PrivotecCef;
using DrabeTia.B2BApp.B2BCore;
using DrabeTia.Page.Controller;
using DrabeTia.Page.Pages;
using DrabeTia.Widgets;
using Google.Protobuf;
using Newtonsoft.Json;
using DrabeTia.Util;
using Newtonsoft.Json.Linq;
using Privotec.Core;
using Privotec.SelfStock.Protocol;
using StandIn.Servers.Quote;
using StandIn.Servers.SelfStock;
using StandIn.Servers.Web;
using Xunit;

namespace DrabeTia.Tests
{
    // The HTTP requests the code makes through the SDK (DrabeTia.Util's FinanceHelper, Globals as the pages call
    // it, Privotec.SelfStock's watch-list protocol) reach the web stand-in through the system proxy, as in a run with
    // http_proxy, https_proxy and SSL_CERT_FILE set; each answer comes from the market data file.
    public class WebStandInTests
    {
        // The system proxy of every HttpClient of the test run; local addresses go direct.
        static readonly WebProxy SystemProxy = new() { BypassProxyOnLocal = true };

        [ModuleInitializer]
        internal static void UseSystemProxy()
        {
            HttpClient.DefaultProxy = SystemProxy;
            // https is trusted as in a run with SSL_CERT_FILE set: the root the web stand-in writes at its start
            setenv("SSL_CERT_FILE", Path.Combine(AppContext.BaseDirectory, "web-root.pem"), 1);
        }

        [DllImport("libc")]
        static extern int setenv(string name, string value, int overwrite);

        [Fact]
        public async Task SdkRequestsAreAnsweredThroughTheProxy()
        {
            TestSupport.StartWebProxy();
            var moutai = new QuoteServerV2().Data.ById["USHA600519"];

            var standard = JObject.Parse(await FinanceHelper.RequestFinanceNewestStandard("600519"));
            Assert.Equal("0", standard["status_code"].ToString());
            Assert.Contains(standard["data"]["index_list"], i => (string)i["index_name"] == "每股收益" && (string)i["value"] == moutai.Eps.ToString("F2"));
            var explain = JObject.Parse(await FinanceHelper.RequestFinanceNewestStandardInfo("600519"));
            Assert.Equal(standard["data"]["index_list"].Select(i => (string)i["index_name"]), explain["data"].Select(i => (string)i["index_name"]));
            var core = JObject.Parse(await FinanceHelper.RequestFinanceCoreInterpretation("600519"));
            Assert.All(core["data"], i => Assert.Contains((string)i["properties"], new[] { "财务亮点", "风险提示" }));

            // The trade day StockGeneViewModel reads: the first date after the marker, the bars' last day.
            var days = await Globals.HttpGetStringAsync("http://sp.stockdata.example/api/tradeday/get/", false);
            Assert.Equal(moutai.Day.ToString(), days.Substring(days.IndexOf("\"result\":[\"") + 11, 8));
            var gene = JObject.Parse(await Globals.HttpGetGbkStringAsync("http://ai.stockdata.example/transfer/index/index/?app=21&code=600519"));
            Assert.Equal("贵州茅台", (string)gene["data"]["stock_name"]);
            var recommend = JObject.Parse(await Globals.HttpGetStringAsync("http://ai.quotes.example/transfer/index/index?app=19"));
            Assert.All(recommend["data"], strategy => Assert.Equal(3, strategy["stock_info"].Count()));
            var news = JObject.Parse(await Globals.HttpGetStringAsync("http://flow.newsfeed.example/pc/timeline/v1/base/news/17/600519/0/20"));
            Assert.Contains("贵州茅台", (string)news["data"].Single()["title"]);
            var f10 = JObject.Parse(await Globals.HttpGetStringAsync("http://basic.f10source.example/api/stockph/simple/f10/600519"));
            Assert.Contains("食品饮料", (string)f10["data"]["blocks"]["info"]);

            // my_stock.php (https, by CONNECT) goes on to the watch-list stand-in.
            var protocol = new SelfStockProtocol();
            Assert.True(await protocol.UploadSelfStocksAsync("web", "pw", new[] { new Security("USHA600519") }));
            Assert.Equal("USHA600519", (await protocol.QuerySelfStockStampAsync("web", "pw")).Securities.Single().ToString());

            // Unknown paths are 404, over http and over https (CONNECT): the SDK gives an empty string.
            Assert.Equal(string.Empty, await Globals.HttpGetStringAsync("http://sp.stockdata.example/api/unknown", false));
            Assert.Equal(string.Empty, await Globals.HttpGetStringAsync("https://zx.quotes.example/offshoretrade/status/reason?code=AAPL&market=usk"));
        }
    }

    // The embedded web pages of a logged-in main window and the web trade page's bridge:
    // a script call through the browser stand-in reaches the project's [BrowserApi] dispatch.
    [Collection("DataCenter")]
    public class WebPageBridgeTests : IClassFixture<MvvmAppTests.Servers>, IDisposable
    {
        private readonly MvvmAppTests.Servers servers;
        public WebPageBridgeTests(MvvmAppTests.Servers servers) => this.servers = servers;
        public void Dispose() => TestSupport.CloseWindows();

        // The 选股 tag shows the configured page, whose script object answers each bridge family.
        [AvaloniaFact]
        public async Task StockPickingPage_AnswersEachBridgeFamilyFromTheProject()
        {
            var window = await PageJobsTests.Open(servers);
            window.GetLogicalDescendants().OfType<DrabeTia.UI.Avalonia.Controls.PageTag>().Single(t => (string)t.Content == "选股")
                .RaiseEvent(new RoutedEventArgs(Button.ClickEvent));
            var page = window.GetLogicalDescendants().OfType<StockPickingPage>().Single();
            var browser = (HxCefBrowser)((IEnumerable<TabItem>)page.FindControl<TabControl>("WebPageTabControl").ItemsSource).Single().Content;
            Assert.Equal("http://127.0.0.1:18601/stockpicking", browser.Url);

            var moutai = servers.Quote.Data.ById["USHA600519"];
            var data = JObject.Parse((string)await browser.RunPageScript("Quote.getData({\"stocklist\":\"600519\",\"marketlist\":\"USHA\",\"fields\":[\"latest\"]})"));
            Assert.Equal(moutai.Latest, (double)data["600519"]["latest"], 2);
            Assert.True((bool)await browser.RunPageScript("Quote.setSelfStock({\"stocklist\":\"600519\",\"marketlist\":\"USHA\"})"));
            Assert.Contains(MainController.Instance.SelfStock.SelfSecuities, s => s.ToString() == "USHA600519");
            Assert.Contains("'600519',", (string)await browser.RunPageScript("Passport.selfStocks()"));
            MainController.Instance.SelfStock.Remove(new Security("USHA600519"));   // the account's favourites stay as later tests expect them
            Assert.Equal(DataCenter.Current.UserToken.AuthPassport.PassportValueDictionary["userid"], await browser.RunPageScript("Passport.get(\"userid\")"));
            Assert.Equal(Market.Parse("USHA").Info.OldID.ToString(), await browser.RunPageScript("Passport.getMarketStock(\"600519\")"));
            Assert.Equal(false, await browser.RunPageScript("Util.isGuestAccount()"));
            Assert.EndsWith(Path.Combine("users", "demo"), (string)await browser.RunPageScript("external.getUserPath()"));
            Assert.Equal(true, await browser.RunPageScript("PrivotecCef.IsPrivotecCef()"));
            Assert.Equal(1, await browser.RunPageScript("Info.CanJumpToNewInfoUrl()"));
        }

        // The F10 panel (F10 key) and the diagnosis panel load the shown security's pages.
        [AvaloniaFact]
        public async Task F10AndDiagnosisPanels_LoadTheShownSecurity()
        {
            var window = await PageJobsTests.Open(servers);
            var quote = MainController.Instance.MainViewModel.QuoteViewModel;
            await MainController.Instance.SwitchSecurity(new Security("USHA600519"));
            MainController.Instance.NavigateTo(DrabeTia.Page.EPages.Quote);
            Avalonia.Threading.Dispatcher.UIThread.RunJobs();
            quote.IsF10TagChecked = true;
            Assert.True(quote.IsF10PageVisible);
            Assert.False(quote.IsTrendKLineVisible);
            var f10 = window.GetLogicalDescendants().OfType<F10BoardWidget>().Where(w => w.IsEffectivelyVisible).Select(w => (HxCefBrowser)w.Content).ToList();
            Assert.NotEmpty(f10);
            Assert.All(f10, b => Assert.Equal($"http://f10.quotes.example/{Market.Parse("USHA").ParentMarket.Info.OldID}/600519/", b.Url));

            quote.CheckedIntelligentDiagnosisCommand.Execute(true).Subscribe();
            Assert.True(quote.IsIntelligentDiagnosisVisible);
            var diagnosis = (HxCefBrowser)window.GetLogicalDescendants().OfType<IntelligentDiagnosisWidget>().First(w => w.IsEffectivelyVisible).Content;
            await TestSupport.Until(() => diagnosis.Url?.Contains("&code=600519&") == true);
            Assert.Contains("&name=贵州茅台&", diagnosis.Url);
        }

        // The web trade page's quote request (Blazer.transfer) reaches ZenveFen.NET.SDK's worker, and the
        // page's stored values (Blazer.set) come back through Blazer.get and Blazer.auth.
        [AvaloniaFact]
        public async Task WebTradePage_TransfersQuoteRequestsAndKeepsItsValues()
        {
            await PageJobsTests.Open(servers);
            var browser = new HxCefBrowser(new WebTradeApi());
            var request = new Quotation.QuotationRequest
            {
                RequestType = Quotation.RequestType.KeyboardElf,
                RequestData = new Quotation.KeyboardElfRequest { Code = "6005", Markets = { "USHA" } }.ToByteString(),
            };
            var answer = (string)await browser.RunPageScript("Blazer.transfer(" + JsonConvert.ToString(JsonConvert.ToString(request.ToByteString().ToBase64())) + ")");
            var reply = Quotation.QuotationResponse.Parser.ParseFrom(Convert.FromBase64String(answer));
            Assert.Equal("贵州茅台", Quotation.SecurityFullList.Parser.ParseFrom(reply.ResponseData).List.Single().Name);

            Assert.Equal(true, await browser.RunPageScript("Blazer.set([{\"Key\":\"hallToken\",\"Value\":\"t-1\"}])"));
            Assert.Equal("t-1", await browser.RunPageScript("Blazer.auth()"));
            Assert.Equal("t-1", await browser.RunPageScript("Blazer.get(\"\\\"hallToken\\\"\")"));

            // EventClosed closes the window that holds the page.
            var tradeWindow = new Window { Content = browser };
            tradeWindow.Show();
            await browser.RunPageScript("Blazer.set([{\"Key\":\"EventClosed\",\"Value\":\"\"}])");
            Assert.False(tradeWindow.IsVisible);
        }
    }
}
