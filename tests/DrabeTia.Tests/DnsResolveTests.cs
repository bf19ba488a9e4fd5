using System.Net;
using DNSResolve;
using Xunit;

namespace DrabeTia.Tests
{
    // The resolver and its cache file (workspace/DNSCache.json), as DrabeTia.B2BApp's InitDnsResolve sets it up.
    public class DnsResolveTests
    {
        static PrivotecDnsConfig Config(string path) => new PrivotecDnsConfig
        {
            DnsClientSign = "privotec",
            DnsCacheFilePath = path,
            DNSLog = new Privotec.Core.DNSLog(),
            DnsIsEnableJalsavanDns = false,
        };

        [Fact]
        public async Task Resolve_WritesCache_AndACachedEntryIsReadBack()
        {
            var path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"), "workspace", "DNSCache.json");
            var provider = PrivotecDnsParseProvider.Instance;
            provider.DnsInit(Config(path));

            var local = await provider.GetIPAddressesAsync("localhost");
            Assert.Contains(local, IPAddress.IsLoopback);
            Assert.Contains("localhost", File.ReadAllText(path));

            // A valid entry is answered from the file, with no lookup.
            File.WriteAllText(path, "{\"quote.invalid\":{\"IPCache\":{\"IPv4\":{\"ExpirationDate\":\"2999-01-01T00:00:00\",\"IPAddresses\":[\"127.0.0.2\"]}}}}");
            provider.DnsInit(Config(path));
            Assert.Equal(new[] { IPAddress.Parse("127.0.0.2") }, await provider.GetIPAddressesAsync("quote.invalid"));
            // The SDK's quote-server groups resolve their host names through it.
            Assert.Equal(new[] { IPAddress.Parse("127.0.0.2") }, await new Privotec.Core.Protocols.DataServerGroup { HostOrIp = "quote.invalid" }.GetAddressList());
        }
    }
}
