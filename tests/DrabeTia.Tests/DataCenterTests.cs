using System.Net;
using Privotec.Core;
using Privotec.Core.Protocols;
using StandIn.Servers.Quote;
using Xunit;

namespace DrabeTia.Tests
{
    // DataCenter against the stand-in quote servers: one still server for the computed answers, one
    // that plays live trades for the pushes, reconnect and switch.
    public class DataCenterTests : IClassFixture<DataCenterTests.Servers>
    {
        public class Servers
        {
            public QuoteServerV2 Still { get; } = new() { Port = 0, PushInterval = Timeout.InfiniteTimeSpan };
            public QuoteServerV2 Live { get; } = new() { Port = 0, PushInterval = TimeSpan.FromMilliseconds(100) };
            public Servers() { Still.Start(); Live.Start(); }
        }

        private readonly Servers servers;
        private static readonly Security Moutai = new("USHA600519");

        public DataCenterTests(Servers servers) => this.servers = servers;

        private static async Task Start(QuoteServer server)
        {
            DataCenter.Current.ServerGroupsV2 = new List<DataServerGroup> { new() { HostOrIp = "127.0.0.1", Port = (ushort)server.Port } };
            DataCenter.Current.ServerGroupsV3 = new List<DataServerGroup>();
            Assert.True(await DataCenter.Current.TryStartAsync());
        }

        [Fact]
        public async Task Realtime_RequestComputesFields_AndSubscriptionPushes()
        {
            await Start(servers.Live);
            var fields = new List<QuoteField> { QuoteFields.security_name, QuoteFields.latest, QuoteFields.prev_close, QuoteFields.rise_percentage };
            var reply = new RealtimeReplyData(await DataCenter.Current.RequestRealtimeV2(Moutai, fields), new[] { Moutai }, fields);
            var row = reply.data[Moutai];
            Assert.Equal("贵州茅台", row[QuoteFields.security_name]);
            Assert.Equal(servers.Live.Data.ById["USHA600519"].PrevClose, row[QuoteFields.prev_close].ValueAsDouble());
            var (latest, prev) = (row[QuoteFields.latest].ValueAsDouble(), row[QuoteFields.prev_close].ValueAsDouble());
            Assert.Equal((latest - prev) / prev * 100, row[QuoteFields.rise_percentage].ValueAsDouble(), 3);
            Assert.InRange(DataCenter.Current.ServerTimeV2, DateTime.Now.AddSeconds(-5), DateTime.Now.AddSeconds(5));

            var all = servers.Live.Data.Stocks.Select(s => new Security(s.Id)).ToList();
            var pushed = new TaskCompletionSource<GenericSubscribePushData>();
            var job = DataCenter.Current.SubscribeRealtimeV2(all, new[] { QuoteFields.latest }).Single();
            job.Pushed += (_, rsp) => pushed.TrySetResult(new GenericSubscribePushData(rsp as DataResponseV2, new[] { QuoteFields.latest }));
            var push = await pushed.Task.WaitAsync(TimeSpan.FromSeconds(10));
            var security = push.GetSecurities().First();
            Assert.Contains(security, all);
            Assert.False(double.IsNaN(push.find_data_by_security(security)[QuoteFields.latest].ValueAsDouble()));
            job.Stop();
        }

        [Fact]
        public async Task SortedCollection_OrdersPagesAndCountsTheBlock()
        {
            await Start(servers.Still);
            var whole = new SortedCollectionReplyData(await DataCenter.Current.RequestSortedCollectionV2(Blocks.sh_sz_a.id, new SortArgs(0, 0, SortOrder.Desc, QuoteFields.rise_percentage)));
            var page = new SortedCollectionReplyData(await DataCenter.Current.RequestSortedCollectionV2(Blocks.sh_sz_a.id, new SortArgs(2, 3, SortOrder.Desc, QuoteFields.rise_percentage)));
            Assert.Equal(servers.Still.Data.Stocks.Count(s => s.Market is "USHA" or "USZA"), whole.total);
            Assert.Equal(whole.total, page.total);
            Assert.Equal(whole.securities.Skip(2).Take(3), page.securities);
            var rises = whole.securities.Select(s => whole.data[s][QuoteFields.rise_percentage].ValueAsDouble()).ToList();
            Assert.Equal(rises.OrderByDescending(r => r), rises);

            var found = new CodeListReplyData(await DataCenter.Current.RequestQuerySecuritiesV2("6005"));
            Assert.Equal(new[] { "600519" }, found.data.Select(d => d.code));
        }

        [Fact]
        public async Task Candle_AggregatesWeeksAndAppliesExRights()
        {
            await Start(servers.Still);
            var spdb = new Security("USHA600000");
            var fields = new List<QuoteField> { QuoteFields.high, QuoteFields.close, QuoteFields.date_time };
            var days = new CandleReplyDataV2(await DataCenter.Current.RequestCandleV2(spdb, Periods.day, 0, "0", fields, new RightArgs()), Periods.day).data;
            var weeks = new CandleReplyDataV2(await DataCenter.Current.RequestCandleV2(spdb, Periods.week, 2, "0", fields, new RightArgs()), Periods.week).data;
            Assert.Equal(servers.Still.Data.ById["USHA600000"].Bars.Count, days.Count);
            Assert.Equal(2, weeks.Count);
            var lastWeekStart = MarketDataMonday(weeks[1][QuoteFields.date_time].ValueAsInt32());
            Assert.Equal(days.Where(d => d[QuoteFields.date_time].ValueAsInt32() >= lastWeekStart).Max(d => d[QuoteFields.high].ValueAsDouble()), weeks[1][QuoteFields.high].ValueAsDouble());

            var forward = new CandleReplyDataV2(await DataCenter.Current.RequestCandleV2(spdb, Periods.day, 0, "0", fields, new RightArgs { Status = RightStatus.Forward }), Periods.day).data;
            Assert.Equal(Math.Round(days[0][QuoteFields.close].ValueAsDouble() - 0.32, 2), forward[0][QuoteFields.close].ValueAsDouble(), 6);
            Assert.Equal(days[^1][QuoteFields.close].ValueAsDouble(), forward[^1][QuoteFields.close].ValueAsDouble());
        }

        private static int MarketDataMonday(int yyyymmdd)
        {
            var d = new DateTime(yyyymmdd / 10000, yyyymmdd / 100 % 100, yyyymmdd % 100);
            d = d.AddDays(-(((int)d.DayOfWeek + 6) % 7));
            return d.Year * 10000 + d.Month * 100 + d.Day;
        }

        [Fact]
        public async Task Trend_AndTradeTicks_AddUpToTheRealtimeVolume()
        {
            await Start(servers.Still);
            var fields = new List<QuoteField> { QuoteFields.latest, QuoteFields.transaction_volume };
            var trend = new TrendReplyData(await DataCenter.Current.RequestTrendV2(Moutai, "0", fields));
            var ticks = new TradeHistoryReplyData(await DataCenter.Current.RequestTradeHistoryV2(Moutai, 0, 0, fields));
            var realtime = new RealtimeReplyData(await DataCenter.Current.RequestRealtimeV2(Moutai, fields), fields).data[Moutai];
            Assert.Equal(realtime[QuoteFields.transaction_volume].ValueAsDouble(), trend.data[^1].field_values[QuoteFields.transaction_volume].ValueAsDouble());
            Assert.Equal(realtime[QuoteFields.transaction_volume].ValueAsDouble(), ticks.data.Sum(t => t.values[QuoteFields.transaction_volume].ValueAsDouble()));
            Assert.Equal(realtime[QuoteFields.latest].ValueAsDouble(), trend.data[^1].field_values[QuoteFields.latest].ValueAsDouble());
            Assert.True(trend.data.Select(p => p.date_time).SequenceEqual(trend.data.Select(p => p.date_time).Order()));
        }

        [Fact]
        public async Task Session_ReconnectsAfterDrop_AndSwitchesServer_KeepingItsPushJobs()
        {
            await Start(servers.Live);
            var back = new TaskCompletionSource();
            Action onlined = () => back.TrySetResult();
            DataCenter.Current.Onlined += onlined;
            servers.Live.DropConnections();
            await back.Task.WaitAsync(TimeSpan.FromSeconds(10));
            DataCenter.Current.Onlined -= onlined;
            Assert.False((await DataCenter.Current.RequestQuerySecuritiesV2("600000")).IsBad);

            var job = DataCenter.Current.SubscribeRealtimeV2(servers.Live.Data.Stocks.Select(s => new Security(s.Id)), new[] { QuoteFields.latest }).Single();
            var result = await DataCenter.Current.ManuSwitchSession("", new IPEndPoint(IPAddress.Loopback, servers.Still.Port));
            Assert.True(result.IsSuccess);
            Assert.Equal(servers.Still.Port, DataCenter.Current.FindSessionByTags("").ConnectedEndPoint.Port);
            Assert.False((await DataCenter.Current.ManuSwitchSession("", new IPEndPoint(IPAddress.Loopback, 1))).IsSuccess);

            // The job was subscribed again on the server switched to: its trades reach it.
            var pushed = new TaskCompletionSource();
            job.Pushed += (_, _) => pushed.TrySetResult();
            for (var i = 0; i < 50 && !pushed.Task.IsCompleted; i++)
            {
                servers.Still.Step();
                await Task.WhenAny(pushed.Task, Task.Delay(100));
            }
            Assert.True(pushed.Task.IsCompleted);
            job.Stop();
        }
    }
}
