using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Google.Protobuf;
using Privotec.Core;
using StandIn.Servers.Quote;
using Xunit;
using ZenveFen.NET.SDK;

namespace DrabeTia.Tests
{
    // The web trade page's quote requests reach ZenveFen.NET.SDK as protobuf bytes and get a reply back.
    [Collection("DataCenter")]
    public class ZenveFenTests
    {
        private static async Task<T> Ask<T>(Quotation.RequestType type, IMessage request, MessageParser<T> parser) where T : IMessage<T>
        {
            var wrapped = new Quotation.QuotationRequest { RequestType = type, RequestData = request.ToByteString() };
            var reply = Quotation.QuotationResponse.Parser.ParseFrom(Convert.FromBase64String(
                await BlazerService.Instance.CEFRequestAsync(wrapped.ToByteString().ToBase64(), 10000)));
            Assert.False(reply.HasErrorMessage, reply.ErrorMessage);
            return parser.ParseFrom(reply.ResponseData);
        }

        [Fact]
        public async Task EachQuoteWorker_AnswersThePageFromTheQuoteServer()
        {
            var server = new QuoteServerV2 { Port = 0, PushInterval = Timeout.InfiniteTimeSpan };
            server.Start();
            await DataCenterTests.Start(server);
            var moutai = new Base.Security { Market = "USHA", Code = "600519" };
            var stock = server.Data.ById["USHA600519"];

            var realtime = new Quotation.RealtimeRequest { Securities = { moutai }, Fields = { QuoteFields.latest.FieldID, QuoteFields.industry.FieldID } };
            var row = (await Ask(Quotation.RequestType.RealTime, realtime, Quotation.RealtimeResponse.Parser)).List.Single();
            Assert.Equal(stock.Latest.ToString("F2"), row.Fields.Single(f => f.Id == QuoteFields.latest.FieldID).StrValue);
            Assert.Equal(stock.Industry, row.Fields.Single(f => f.Id == QuoteFields.industry.FieldID).StrValue);

            var trend = new Quotation.TrendDataRequest { Security = moutai, Fields = { QuoteFields.latest.FieldID } };
            var points = (await Ask(Quotation.RequestType.TrendData, trend, Quotation.TrendDataResponse.Parser)).List.Single().List;
            Assert.Equal(stock.Latest, points.Last().List.Single().Value);

            var kline = new Quotation.KlineDataRequest { Security = moutai, Period = Periods.day.GetRealId(), KlineCount = 5, Fields = { QuoteFields.close.FieldID } };
            var candles = (await Ask(Quotation.RequestType.KlineData, kline, Quotation.KlineDataResponse.Parser)).List.Single().List;
            Assert.Equal(5, candles.Count);
            Assert.Equal(MarketData.DateOf(stock.Day).ToString("yyyy-MM-ddTHH:mm:ss"), candles.Last().Time);
            kline = new Quotation.KlineDataRequest { Security = moutai, Period = Periods.one_min.GetRealId(), EndTime = MarketData.DateOf(stock.Day).AddHours(10).ToString("yyyy-MM-ddTHH:mm:ss"), Fields = { QuoteFields.close.FieldID } };
            candles = (await Ask(Quotation.RequestType.KlineData, kline, Quotation.KlineDataResponse.Parser)).List.Single().List;
            Assert.Equal(stock.Trades.Count(t => t.Time <= MarketData.DateOf(stock.Day).AddHours(10)), candles.Count);

            var line = await Ask(Quotation.RequestType.TrendTimeLine, moutai, Quotation.TrendTimeLineResponse.Parser);
            Assert.Equal(stock.Day.ToString(), line.TradeDate);
            Assert.Equal(new DateTimeOffset(MarketData.DateOf(stock.Day).AddHours(9.5)).ToUnixTimeSeconds() + ",", line.TimeIndex.Substring(0, 11));

            var info = await Ask(Quotation.RequestType.MarketInfo, moutai, Quotation.MarketInfoResponse.Parser);
            Assert.Equal((2, 100), (info.PriceDecimal, info.VolumeUnit));

            var elf = await Ask(Quotation.RequestType.KeyboardElf, new Quotation.KeyboardElfRequest { Code = "6005", Markets = { "USHA" } }, Quotation.SecurityFullList.Parser);
            Assert.Equal(("600519", "贵州茅台"), (elf.List.Single().Security.Code, elf.List.Single().Name));

            var fuzzy = await Ask(Quotation.RequestType.FuzzySecurities, new Quotation.FuzzySecuritiesRequest { Codes = { "000001" } }, Quotation.FuzzySecuritiesResponse.Parser);
            Assert.Equal(new[] { "USZA" }, fuzzy.Securities.Select(s => s.Market));

            BlazerService.Instance.FilterBlocks = (security, blocks) => security.Code.ToString().StartsWith("6");
            var filter = new Quotation.FilterSecuritiesRequest { Securities = { moutai, new Base.Security { Market = "USZA", Code = "000001" }, new Base.Security { Market = "USHT", Code = "600001" } }, Blocks = { 1 }, Markets = { "USHA" } };
            var kept = await Ask(Quotation.RequestType.FilterSecurities, filter, Quotation.FilterSecuritiesResponse.Parser);
            Assert.Equal(new[] { "600519", "600001" }, kept.Securities.Select(s => s.Code));
            BlazerService.Instance.FilterBlocks = null;
            server.Stop();
        }

        [Fact]
        public void ParseByteString_ReadsWorkerRequestsAndRefusesMalformedBytes()
        {
            var filter = new Quotation.FilterSecuritiesRequest();
            filter.Securities.Add(new Base.Security { Market = "SH", Code = "600000" });
            filter.Blocks.Add(7);
            filter.Markets.Add("SH");
            Assert.True(ParseByteString.ParseFilterSecuritiesRequest(filter.ToByteString(), out var securities, out var blocks, out var markets));
            Assert.Equal("600000", securities.Single().Code);
            Assert.Equal(new[] { 7 }, blocks);
            Assert.Equal(new[] { "SH" }, markets);

            var elf = new Quotation.KeyboardElfRequest { Code = "600" };
            elf.Markets.Add("SZ");
            Assert.True(ParseByteString.ParseKeyboardElfRequest(elf.ToByteString(), out var code, out var elfMarkets));
            Assert.Equal(("600", "SZ"), (code, elfMarkets.Single()));

            var broken = ByteString.CopyFrom(0x0A, 0x05, 0x01);
            Assert.False(ParseByteString.ParseFuzzySecuritiesRequest(broken, out var codes));
            Assert.Empty(codes);
            Assert.False(ParseByteString.ParseFilterSecuritiesRequest(broken, out securities, out blocks, out markets));
            Assert.Empty(securities);
        }

        [Fact]
        public async Task CEFRequestAsync_AnswersUnservedOrUnreadableRequestsWithAnError()
        {
            var request = new Quotation.QuotationRequest { RequestType = Quotation.RequestType.History };
            var reply = Quotation.QuotationResponse.Parser.ParseFrom(System.Convert.FromBase64String(
                await BlazerService.Instance.CEFRequestAsync(request.ToByteString().ToBase64(), 0)));
            Assert.True(reply.HasErrorMessage);
            Assert.Contains("History", reply.ErrorMessage);

            reply = Quotation.QuotationResponse.Parser.ParseFrom(System.Convert.FromBase64String(
                await BlazerService.Instance.CEFRequestAsync("not base64!", 0)));
            Assert.True(reply.HasErrorMessage);
        }

        [Fact]
        public void RegisteTradeInfo_KeepsPassportTradeSitesForGetServers()
        {
            var service = BlazerService.Instance;
            Assert.True(service.RegisteTradeInfo("{\"servers\":[{\"name\":\"trade\",\"ip\":\"127.0.0.1:7000\",\"isSsl\":true}]}"));
            var servers = new TradeRemoteServers();
            servers.Servers.AddRange(service.ParseTradeAddresses());
            var site = TradeRemoteServers.Parser.ParseFrom(servers.ToByteString()).Servers.Single();
            Assert.Equal(("trade", "127.0.0.1:7000", true), (site.Name, site.Ip, site.IsSsl));

            Assert.False(service.RegisteTradeInfo("{\"servers\":"));
            Assert.Equal(5001, service.ErrorDetail.ErrorCode);
            Assert.Single(service.ParseTradeAddresses());
        }
    }
}
