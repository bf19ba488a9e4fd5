using System.Globalization;
using Privotec.Core;
using Privotec.Core.Protocols;
using Privotec.Sdk;
using StandIn.Servers.Quote;
using Xunit;

namespace DrabeTia.Tests
{
    // The SDK services the pages call, against the stand-in quote server: the day's sessions the
    // charts take from the time info, and the block tree and link tables the login loads.
    [Collection("DataCenter")]
    public class SdkServicesTests : IClassFixture<SdkServicesTests.Server>
    {
        public class Server
        {
            public QuoteServerV2 Still { get; } = new() { Port = 0, PushInterval = Timeout.InfiniteTimeSpan };
            public Server() => Still.Start();
        }

        private readonly Server server;
        public SdkServicesTests(Server server) => this.server = server;

        [Fact]
        public async Task Sessions_ComeFromTheTimeInfo_AreConvertedAndDroppedOnANewDay()
        {
            await DataCenterTests.Start(server.Still);
            var spdb = new Security("USHA600000");
            var apple = new Security("UNQQAAPL");
            var service = TimeZoneMarketInfoService.Instance;
            service.Clear();
            Assert.Empty(service.GetSession(spdb));
            foreach (var s in new[] { spdb, apple })
                service.SaveData(s, (await DataCenter.Current.RequestTodayTimeInfoV2(s)).AsString());

            var day = DateTime.ParseExact(server.Still.Data.ById["USHA600000"].Day.ToString(), "yyyyMMdd", CultureInfo.InvariantCulture);
            Assert.Equal(new[] { 930, 1130, 1300, 1500 }.Select(t => day.AddHours(t / 100).AddMinutes(t % 100)), service.GetSession(spdb));
            Assert.Equal(day.AddHours(9).AddMinutes(15), service.GetAuctionTimeSpan(spdb, false).start);

            // New York's 09:30 is 22:30 (21:30 in summer) in UTC+8.
            var toBeijing = new ConvertTimeArg { TimeZone = 18000, IsDayLight = false, TimeZoneConvert = -28800 };
            var spans = service.GetTradeTime(apple, toBeijing);
            var open = service.GetSession(apple)[0];
            Assert.Equal(open.AddHours(13), Assert.Single(spans).start);
            toBeijing.IsDayLight = true;
            toBeijing.Time = open;
            Assert.Equal(open.AddHours(12), PrivotecHelper.TimeToOtherDateTime(toBeijing));

            string changed = null;
            MarketInitialService.Instance.MarketChanged += m => changed = m;
            MarketInitialService.Instance.MarketInitialHandler(Markets.ShanghaiStockA);
            Assert.Equal("USHA", changed);
            Assert.Empty(service.GetSession(spdb));
            Assert.NotEmpty(service.GetSession(apple));
        }

        [Fact]
        public async Task BlockTree_RulesCountsAndLinks_ComeFromTheQuoteServer()
        {
            await DataCenterTests.Start(server.Still);
            await Task.WhenAll(InitMarketIni.Instance.Initialize(), StockLinkClass.Instance.GetStockLink(), BlockTreeClass.Instance.GetBlockTree());
            var path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"), "StockLink.ini");
            NewStockLinkClass.Instance.StockLinkPath = path;
            await NewStockLinkClass.Instance.RequestNewStockLink();

            Assert.True(SecurityToBlock.Instance.IsKCBSecurity(new Security("USHA688981")));
            Assert.False(SecurityToBlock.Instance.IsKCBSecurity(new Security("USHA600000")));
            Assert.True(SecurityToBlock.Instance.IsCYBSecurity(new Security("USZA300750")));
            Assert.True(SecurityToBlock.Instance.IsKZZSecurity(new Security("USZD123001")));
            Assert.False(SecurityToBlock.Instance.IsKZZSecurity(new Security("USHA110001")));
            Assert.False(SecurityToBlock.Instance.IsSecurity(new Security("USHA600000"), new Block(999, ""), out var none));
            Assert.Null(none);

            // A sector index's code links to its block (in hex), whose securities the tree counts.
            var blockId = StockLinkClass.Instance.GetBlockBySecurity("stock_48_X_K", "881155");
            Assert.Equal(3, BlockTreeClass.Instance.GetSecuritiesByBlock(new Block(int.Parse(blockId, NumberStyles.HexNumber), "")));
            Assert.Equal(server.Still.Data.Stocks.Count(s => s.Market == "USHA"), BlockTreeClass.Instance.GetSecuritiesByBlock(Blocks.sh_a));
            Assert.Empty(StockLinkClass.Instance.GetStockLink("Stock_16_F_SO"));
            Assert.Contains("881155=" + blockId, File.ReadAllLines(path));
        }
    }
}
