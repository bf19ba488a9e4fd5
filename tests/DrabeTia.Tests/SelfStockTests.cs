using Privotec.Core;
using Privotec.SelfStock.Common.Domain;
using Privotec.SelfStock.Common.Enum;
using Privotec.SelfStock.Common.Extensions;
using Privotec.SelfStock.Extensions;
using Privotec.SelfStock;
using Privotec.SelfStock.Domain;
using Privotec.SelfStock.Protocol;
using StandIn.Servers.SelfStock;
using Xunit;

namespace DrabeTia.Tests
{
    // The self-stock service of Privotec.SelfStock.Common/Privotec.SelfStock (query, add, remove, move, sync with the watch-list
    // stand-in, local cache) and the rules it rests on (action merge, the server's answer).
    public class SelfStockTests
    {
        static Security S(string code) => new Security(code);

        static List<string> Codes(IEnumerable<Security> list) => list.Select(s => s.ToString()).ToList();

        static SelfStockEventInfo Act(SelfBehaveType behave, int pos, params string[] codes)
            => new SelfStockEventInfo { Behave = behave, Pos = pos, Securities = codes.Select(S).ToList() };

        [Fact]
        public void MergeReplaysActionsInOrderUnlessASortOverrides()
        {
            var list = new[] { "USHA600000", "USHA600001", "USHA600002" }.Select(S).ToList();
            var merged = list.MergeBehavors(new[]
            {
                Act(SelfBehaveType.Add, 0, "USZA000001", "USHA600000"),   // present one skipped
                Act(SelfBehaveType.Add, -1, "USZA000002", "USZA000003"),  // only one fits the cap of 5
                Act(SelfBehaveType.Delete, -1, "USHA600001"),
                Act(SelfBehaveType.Move, 1, "USZA000002"),                // index in the list after removal
                Act(SelfBehaveType.Move, 9, "USZA000001"),                // past the end: appended
            }, 5);
            Assert.Equal(new[] { "USZA000002", "USHA600000", "USHA600002", "USZA000001" }, Codes(merged));

            var sorted = list.MergeBehavors(new[] { Act(SelfBehaveType.Sort, -1, "USHA600002"), Act(SelfBehaveType.Add, 0, "USZA000001") });
            Assert.Equal(new[] { "USHA600002" }, Codes(sorted));
        }

        static readonly SelfStockServer Server = StartServer();

        static SelfStockServer StartServer()
        {
            var server = new SelfStockServer { Port = 0 };
            server.Start();
            return server;
        }

        static SelfStockService Service(string user, int port = 0)
            => new SelfStockService(new SelfStockAuthDto { UserName = user, PassWord = "pw", SelfStockMaxCount = 3000 },
                new SelfStockProtocol($"http://127.0.0.1:{(port == 0 ? Server.Port : port)}/my_stock.php?"));

        static async Task Until(Func<bool> done)
        {
            for (int i = 0; i < 100 && !done(); i++)
                await Task.Delay(100);
            Assert.True(done());
        }

        [Fact]
        public async Task EditsAreSyncedToTheServerAndCachedLocally()
        {
            var user = "u" + Guid.NewGuid().ToString("N");
            var service = Service(user);
            Assert.Empty(await service.QueryAsync());
            var changes = new List<(int Added, int Removed)>();
            service.SelfStockChanged += (_, e) => changes.Add((e.Added.Count(), e.Removed.Count()));

            service.Add(S("USHA600000"));
            service.AddRange(new[] { S("USZA000001"), S("USZA000002") });
            service.Add(S("USHA600001"), false);
            service.MoveSecuritiesToEnd(new[] { S("USZA000001") });
            service.Remove(S("USZA000002"));
            service.MoveSecuritiesBefore(S("USHA600000"), new[] { S("USHA600001") });
            Assert.Equal(new[] { "USHA600001", "USHA600000", "USZA000001" }, Codes(service.CurrentSecuities));
            Assert.Equal(new[] { (1, 0), (2, 0), (1, 0), (1, 0), (0, 1), (0, 0) }, changes);
            Assert.True(service.IsSelfStockChanged);
            await Until(() => !service.IsSelfStockChanged);

            // Another client of the account gets the list from the server.
            var other = Service(user);
            File.Delete(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, $"users\\{user}\\SelfStockV3.txt"));
            Assert.Equal(Codes(service.CurrentSecuities), Codes(await other.QueryAsync()));

            // Its own edit reaches the first client when the server tells it of the new version.
            other.MoveSecuritiesAfter(S("USZA000001"), new[] { S("USHA600002") });
            await Until(() => !other.IsSelfStockChanged);
            await service.NotifyUpdate(3);
            await Until(() => service.Contains(S("USHA600002")));

            // A client that cannot reach the server starts from the local cache.
            var offline = Service(user, port: 1);
            Assert.Contains("USHA600002", Codes(await offline.QueryAsync()));
        }

        [Fact]
        public async Task ConcurrentEditsOfTwoClientsAreBothKept()
        {
            var user = "u" + Guid.NewGuid().ToString("N");
            var first = Service(user);
            var second = Service(user);
            await first.QueryAsync();
            await second.QueryAsync();
            first.Add(S("USHA600000"));
            await Until(() => !first.IsSelfStockChanged);
            second.Add(S("USZA000001"));
            await Until(() => !second.IsSelfStockChanged);

            var fresh = Service(user);
            File.Delete(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, $"users\\{user}\\SelfStockV3.txt"));
            Assert.Equal(new[] { "USZA000001", "USHA600000" }, Codes(await fresh.QueryAsync()));
        }

        [Fact]
        public async Task ARemovalOnAnotherClientReachesThisOne()
        {
            var user = "u" + Guid.NewGuid().ToString("N");
            var first = Service(user);
            await first.QueryAsync();
            first.AddRange(new[] { S("USHA600000"), S("USZA000001") });
            await Until(() => !first.IsSelfStockChanged);
            var second = Service(user);
            await second.QueryAsync();
            second.Remove(S("USHA600000"));
            await Until(() => !second.IsSelfStockChanged);

            await first.NotifyUpdate(int.MaxValue);
            Assert.Equal(new[] { "USZA000001" }, Codes(first.CurrentSecuities));
        }
    }
}
