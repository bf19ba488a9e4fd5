using Privotec.Core;
using Privotec.Sdk;
using StandIn.Servers.Quote;
using Xunit;

namespace DrabeTia.Tests
{
    // The SDK services the DrabeTia.Page pages rest on, against the stand-ins: the picking service's new-stock
    // list (the A-share filters), the option products and strikes (option page and its grids), and
    // the trade code of an offshore security (security info panel).
    [Collection("DataCenter")]
    public class PageDataTests
    {
        [Fact]
        public async Task NewStocks_AreThoseListedWithinTheDays()
        {
            TestSupport.StartWebProxy();
            var stock = new QuoteServerV2().Data.ById["USTM832566"];
            var days = (MarketData.DateOf(stock.Day) - MarketData.DateOf(stock.Listed)).Days;

            var query = new WenCaiHttpQuery();
            Assert.Equal(new[] { new Security("USTM832566") }, await query.GetNewStocks(days + 1));
            Assert.Empty(await query.GetNewStocks(days));
        }

        [Fact]
        public async Task OptionProductsStrikesAndOffshoreCodes_ComeFromTheQuoteServers()
        {
            var server = new QuoteServerV2 { Port = 0, PushInterval = Timeout.InfiniteTimeSpan };
            server.Start();
            await DataCenterTests.Start(server);

            var kinds = await OptionKindClass.Getinstance().GetOptionKindList();
            Assert.Equal(new[] { "沪深300ETF期权", "沪金期权" }, kinds.Select(k => k.DisplayName));
            Assert.Equal("au", kinds.Single(k => k.IsFutures == "1").FuturesCode);

            var call = new Security("USHO10000001");
            var put = new Security("USHO10000002");
            OptionKindClass.Getinstance().SaveOptionLinkInfo(new Security("USHJ510300"), new() { [call] = 4.5 }, new() { [put] = 4.5 });
            object value = null;
            Assert.True(OptionKindClass.Getinstance().GetOptionSpecialFieldValue(put, QuoteFields.option_callput_flag, ref value));
            Assert.Equal("P", value);
            Assert.True(OptionKindClass.Getinstance().GetOptionSpecialFieldValue(call, QuoteFields.option_exercise_price, ref value));
            Assert.Equal(4.5, value);
            Assert.False(OptionKindClass.Getinstance().GetOptionSpecialFieldValue(call, QuoteFields.latest, ref value));
            Assert.False(OptionKindClass.Getinstance().GetOptionSpecialFieldValue(new Security("USHO10000003"), QuoteFields.option_exercise_price, ref value));

            // The trade code of an offshore security is found within its own market only.
            Assert.Equal("00700", (await OffshoreTradeData.instance.GetDataAsync(new Security("UHKM00700"))).StockCode);
            Assert.Null(await OffshoreTradeData.instance.GetDataAsync(new Security("UNQQ00700")));
        }
    }
}
