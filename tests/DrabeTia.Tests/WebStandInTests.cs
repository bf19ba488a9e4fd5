using System.Net;
using System.Runtime.CompilerServices;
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
    // The HTTP requests the code makes through the SDK (010's FinanceHelper, Globals as the pages call
    // it, 008's watch-list protocol) reach the web stand-in through the system proxy, as in a run with
    // http_proxy set; each answer comes from the market data file.
    public class WebStandInTests
    {
        // The system proxy of every HttpClient of the test run; local addresses go direct.
        static readonly WebProxy SystemProxy = new() { BypassProxyOnLocal = true };

        [ModuleInitializer]
        internal static void UseSystemProxy() => HttpClient.DefaultProxy = SystemProxy;

        [Fact]
        public async Task SdkRequestsAreAnsweredThroughTheProxy()
        {
            var selfStock = new SelfStockServer { Port = 0 };
            selfStock.Start();
            var web = new WebServer { Port = 0, SelfStockPort = selfStock.Port };
            web.Start();
            SystemProxy.Address = new Uri($"http://127.0.0.1:{web.Port}");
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

            // my_stock.php goes on to the watch-list stand-in.
            var protocol = new SelfStockProtocol();
            Assert.True(await protocol.UploadSelfStocksAsync("web", "pw", new[] { new Security("USHA600519") }));
            Assert.Equal("USHA600519", (await protocol.QuerySelfStockStampAsync("web", "pw")).Securities.Single().ToString());

            // Unknown paths are 404 and https (CONNECT) is not served: the SDK gives an empty string.
            Assert.Equal(string.Empty, await Globals.HttpGetStringAsync("http://sp.stockdata.example/api/unknown", false));
            Assert.Equal(string.Empty, await Globals.HttpGetStringAsync("https://zx.quotes.example/offshoretrade/status/reason?code=AAPL&market=usk"));
        }
    }
}
