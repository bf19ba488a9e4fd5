using System.Linq;
using System.Threading.Tasks;
using Google.Protobuf;
using Xunit;
using ZenveFen.NET.SDK;

namespace DrabeTia.Tests
{
    // J36 / J5: the web trade page's quote requests reach 014 as protobuf bytes and get a reply back.
    public class ZenveFenTests
    {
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
