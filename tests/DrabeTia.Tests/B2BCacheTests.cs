using System.Net;
using System.Net.Sockets;
using System.Reflection;
using DrabeTia.B2B.Common;
using DrabeTia.B2B.Modules;
using DrabeTia.B2B.Modules.DayLive;
using Privotec.Core;
using Product.B2B.WatchList;
using Xunit;

namespace DrabeTia.Tests
{
    // DrabeTia.B2B's local watch-list cache (what DrabeTia.B2BApp's WatchListDataCenter keeps) and the daily-active record.
    public class B2BCacheTests
    {
        [Fact]
        public void LocalWatchListKeepsListAndVersionInItsFile()
        {
            var path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"), "SelfStock", "watchlist.xml");
            var first = new LocalWatchList(path);
            Assert.Empty(first.GetSecurities());
            Assert.Equal(0, first.GetVersion());

            first.SetData(new[] { new Security("USHA600000"), new Security("USZA000001") });
            first.SetData(new[] { new Security("USZA000001"), new Security("USHA600000"), new Security("USHA601375") });

            var reloaded = new LocalWatchList(path);
            Assert.Equal(new[] { "USZA000001", "USHA600000", "USHA601375" }, reloaded.GetSecurities().Select(s => s.ToString()));
            Assert.Equal(2, reloaded.GetVersion());

            File.WriteAllText(path, "<not xml");
            Assert.Empty(new LocalWatchList(path).GetSecurities());
        }

        class Machine : IHardwareAndAppInfo
        {
            public string GetMacAddress() => "00:11:22:33:44:55";
            public string GetExeVersion() => "1.2.3";
            public string GetOSName() => "Debian";
            public string GetOsid() => "007";
        }

        [Fact]
        public async Task DayLiveRecordUploadsEachLoginOncePerDay()
        {
            var cache = Path.Combine(Path.GetDirectoryName(Assembly.GetEntryAssembly().Location), "Cache", "DayLiveRecord.xml");
            if (File.Exists(cache))
                File.Delete(cache);
            int port = TestSupport.FreePort();
            var agents = new List<string>();
            var listener = new HttpListener();
            listener.Prefixes.Add($"http://127.0.0.1:{port}/");
            listener.Start();
            _ = Task.Run(async () =>
            {
                while (listener.IsListening)
                {
                    var context = await listener.GetContextAsync();
                    lock (agents) agents.Add(context.Request.UserAgent);
                    context.Response.Close();
                }
            });
            DayLiveRecord.ServerUri = new Uri($"http://127.0.0.1:{port}/operationapi/systemtime");
            try
            {
                var record = new DayLiveRecord(new Machine(), OperatingSystemType.Linux);
                await record.UpdateDayLiveAsync(LoginTypes.Guest, null);
                await record.UpdateDayLiveAsync(LoginTypes.Guest, null);
                await record.UpdateDayLiveAsync(LoginTypes.OnlyWeituo, "demo");
                await record.UpdateDayLiveAsync(LoginTypes.HQAndWeituo, "demo");
                await record.UpdateDayLiveAsync(LoginTypes.OnlyWeituo, "demo");
                await record.UpdateDayLiveAsync(LoginTypes.OnlyHQ, "demo");

                var mac = EncodingOrEncryptionUtility.CalculateMD5("00:11:22:33:44:55");
                Assert.Equal(new[]
                {
                    $"hxid/{mac} hxat/xcs xcbuild/1.2.3 innerversion/Debian qsid/007",
                    $"hxid/{EncodingOrEncryptionUtility.CalculateMD5("demo")} hxat/xcf xcbuild/1.2.3 innerversion/Debian qsid/007",
                    $"hxid/{EncodingOrEncryptionUtility.CalculateMD5("demo")} hxat/xch xcbuild/1.2.3 innerversion/Debian qsid/007",
                }, agents);

                // A later start reads today's record back and sends nothing again.
                var restarted = new DayLiveRecord(new Machine(), OperatingSystemType.Linux);
                await restarted.UpdateDayLiveAsync(LoginTypes.Guest, null);
                await restarted.UpdateDayLiveAsync(LoginTypes.HQAndWeituo, "demo");
                Assert.Equal(3, agents.Count);
                // a trade-only login of another account the same day is recorded on its own
                await restarted.UpdateDayLiveAsync(LoginTypes.OnlyWeituo, "other");
                Assert.Equal($"hxid/{EncodingOrEncryptionUtility.CalculateMD5("other")} hxat/xcf xcbuild/1.2.3 innerversion/Debian qsid/007", agents[3]);
                await Assert.ThrowsAsync<NotSupportedException>(() => restarted.UpdateDayLiveAsync((LoginTypes)0, "demo"));
            }
            finally
            {
                listener.Stop();
                File.Delete(cache);
            }
        }
    }
}
