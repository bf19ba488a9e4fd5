// Stand-in for the maker's quote data servers behind the SDK's DataCenter, on 127.0.0.1: V2 on
// port PortV2 (default 18610) and V3 on PortV3 (default 18611) of data/market.json. Frames are a
// 4-byte big-endian length and UTF-8 JSON (see Privotec.Core's QuoteProtocol). Every answer is computed
// from MarketData: realtime fields, sorted and paged lists, search, candles per period with
// ex-rights, the intraday trend, trade ticks; subscribers get pushes as live trades happen.
using System.Buffers.Binary;
using System.Collections.Concurrent;
using System.Net;
using System.Net.Sockets;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace StandIn.Servers.Quote
{
    public abstract partial class QuoteServer : IStandInServer
    {
        private readonly List<Connection> connections = new();
        private TcpListener listener;
        private Timer timer;

        protected QuoteServer(string portKey)
        {
            Data = new MarketData(FindData());
            Port = (int?)Data.Settings[portKey] ?? 0;
        }

        public MarketData Data { get; }
        /// <summary>Port to listen on (0 picks a free one; read it back after Start).</summary>
        public int Port { get; set; }
        public TimeSpan PushInterval { get; set; } = TimeSpan.FromSeconds(1);
        /// <summary>Telemetry records handed in through the cbas operation.</summary>
        public ConcurrentQueue<string> CbasRecords { get; } = new();
        public abstract string Name { get; }

        private static string FindData()
        {
            for (var dir = new DirectoryInfo(AppContext.BaseDirectory); dir != null; dir = dir.Parent)
                foreach (var path in new[] { "Quote/data/market.json", "stubs/Servers/Quote/data/market.json" })
                    if (File.Exists(Path.Combine(dir.FullName, path)))
                        return Path.Combine(dir.FullName, path);
            throw new FileNotFoundException("Quote/data/market.json not found");
        }

        public void Start()
        {
            listener = new TcpListener(IPAddress.Loopback, Port);
            listener.Start();
            Port = ((IPEndPoint)listener.LocalEndpoint).Port;
            timer = new Timer(_ => Step(), null, PushInterval, PushInterval);
            Task.Run(async () =>
            {
                while (true)
                {
                    var client = await listener.AcceptTcpClientAsync();
                    var conn = new Connection(client);
                    lock (connections) connections.Add(conn);
                    _ = Task.Run(() => Serve(conn));
                }
            });
        }

        /// <summary>Closes every open connection (the clients see their link drop); the listener stays.</summary>
        public void DropConnections()
        {
            lock (connections)
            {
                foreach (var c in connections) c.Client.Dispose();
                connections.Clear();
            }
        }

        public void Stop()
        {
            timer?.Dispose();
            listener?.Stop();
            DropConnections();
        }

        private sealed class Connection
        {
            public Connection(TcpClient client) { Client = client; Stream = client.GetStream(); }
            public TcpClient Client { get; }
            public Stream Stream { get; }
            public SemaphoreSlim Gate { get; } = new(1, 1);
            public ConcurrentDictionary<long, (string Kind, HashSet<string> Securities, List<string> Fields)> Subs { get; } = new();
            public long LastSub;
        }

        private async Task Serve(Connection conn)
        {
            try
            {
                while (await Read(conn.Stream) is { } frame)
                {
                    JObject reply;
                    try
                    {
                        var data = Answer(conn, (string)frame["op"], frame["args"] as JObject ?? new JObject());
                        reply = data is null ? new JObject { ["status"] = 404, ["msg"] = $"unknown operation {frame["op"]}" } : new JObject { ["status"] = 0, ["data"] = data };
                    }
                    catch (Exception e) when (e is FormatException or KeyNotFoundException or ArgumentException or InvalidCastException)
                    {
                        reply = new JObject { ["status"] = 400, ["msg"] = e.Message };
                    }
                    reply["id"] = frame["id"];
                    await Write(conn, reply);
                }
            }
            catch (Exception e) when (e is IOException or ObjectDisposedException) { }
            lock (connections) connections.Remove(conn);
            conn.Client.Dispose();
        }

        private static async Task<JObject> Read(Stream stream)
        {
            var head = new byte[4];
            try { await stream.ReadExactlyAsync(head); } catch (EndOfStreamException) { return null; }
            var body = new byte[BinaryPrimitives.ReadInt32BigEndian(head)];
            await stream.ReadExactlyAsync(body);
            return JObject.Parse(Encoding.UTF8.GetString(body));
        }

        private static async Task Write(Connection conn, JObject frame)
        {
            var body = Encoding.UTF8.GetBytes(frame.ToString(Formatting.None));
            var buffer = new byte[4 + body.Length];
            BinaryPrimitives.WriteInt32BigEndian(buffer, body.Length);
            body.CopyTo(buffer, 4);
            await conn.Gate.WaitAsync();
            try { await conn.Stream.WriteAsync(buffer); }
            finally { conn.Gate.Release(); }
        }

        /// <summary>Plays one round of live trades and pushes the changes to the subscribers.</summary>
        public void Step() => Push(Data.Step());

        private void Push(List<Stock> changed)
        {
            List<Connection> all;
            lock (connections) all = connections.ToList();
            foreach (var conn in all)
                foreach (var (id, sub) in conn.Subs)
                    foreach (var stock in changed.Where(s => sub.Securities.Contains(s.Id)))
                    {
                        JToken data;
                        lock (Data)
                            data = sub.Kind switch
                            {
                                "trend" => Series(stock, TrendPoints(stock).TakeLast(1), sub.Fields),
                                "trade" => Series(stock, TradeRows(stock).TakeLast(1), sub.Fields),
                                "events" => EventRows(Events(stock).Where(e => e.Time == stock.Trades[^1].Time)),
                                _ => Rows(new[] { stock }, sub.Fields),
                            };
                        if (sub.Kind == "events" && data["rows"] is JArray { Count: 0 })
                            continue;
                        _ = Write(conn, new JObject { ["id"] = 0, ["push"] = id, ["data"] = data }).ContinueWith(_ => { });
                    }
        }

        private static List<string> Fields(JObject args) => args["fields"]?.Values<string>().ToList() ?? new List<string>();

        private Stock StockOf(JObject args) => Data.ById.TryGetValue((string)args["security"] ?? string.Empty, out var s) ? s : throw new KeyNotFoundException($"no security {args["security"]}");

        private JToken Answer(Connection conn, string op, JObject args)
        {
            lock (Data)
                switch (op)
                {
                    case "hello":
                    case "time":
                        return new JObject { ["time"] = DateTimeOffset.Now.ToUnixTimeMilliseconds() };
                    case "realtime":
                        return Rows(args["securities"]!.Values<string>().Select(id => Data.ById.GetValueOrDefault(id)).Where(s => s is not null), Fields(args));
                    case "sorted":
                        return Sorted(args);
                    case "query":
                        return Query((string)args["key"] ?? string.Empty, args["markets"]?.Values<string>().ToHashSet());
                    case "fuzzy":
                        var codes = args["codes"]!.Values<string>().ToHashSet();
                        return Rows(Data.Stocks.Where(s => codes.Contains(s.Code)), new List<string> { "security_name" });
                    case "candle":
                        if (!Fields(args).Intersect(BarFields).Any() && Fields(args).Count > 0)
                            return ReportCandles(StockOf(args), Fields(args));
                        return Series(StockOf(args), Candles(StockOf(args), (int)args["period"], (int)args["start"], (string)args["end"], (int)args["right"]), Fields(args), true);
                    case "trend":
                        // each minute carries its price; only the data's day has minutes
                        var trendFields = Fields(args);
                        if (trendFields.Count > 0) trendFields.Add("latest");
                        var trendDay = (string)args["date"];
                        return Series(StockOf(args), trendDay is null or "0" or "" || trendDay == StockOf(args).Day.ToString() ? TrendPoints(StockOf(args)) : Enumerable.Empty<JObject>(), trendFields);
                    case "trade":
                        var end = (long)args["end"];
                        var ticks = TradeRows(StockOf(args)).Where(r => end <= 0 || (long)r["hms"] <= end).ToList();
                        var count = (int)args["count"];
                        return Series(StockOf(args), count > 0 ? ticks.TakeLast(count) : ticks, Fields(args));
                    case "timeinfo":
                        return TimeInfo(StockOf(args));
                    case "info":
                        var after = DateTime.TryParse((string)args["after"], out var a) ? a : DateTime.MinValue;
                        if ((string)args["type"] == "JalsavanTapeReadingNews")
                            return new JObject { ["rows"] = new JArray(new[] { TapeReading(StockOf(args)) }.Where(n => (DateTime)n["time"] > after)) };
                        return new JObject { ["rows"] = new JArray(Data.News.Where(n => (string)n["s"] == (string)args["security"] && (DateTime)n["time"] > after)) };
                    case "cbas":
                        CbasRecords.Enqueue((string)args["data"]);
                        return new JObject();
                    case "subscribe":
                        var sub = Interlocked.Increment(ref conn.LastSub);
                        var watched = (string)args["kind"] == "events" ? ExchangeOf((string)args["market"]).Select(s => s.Id) : args["securities"]!.Values<string>();
                        conn.Subs[sub] = ((string)args["kind"], watched.ToHashSet(), Fields(args));
                        return new JObject { ["sub"] = sub };
                    case "unsubscribe":
                        conn.Subs.TryRemove((long)args["sub"], out _);
                        return new JObject();
                    default:
                        return Statistics(op, args);
                }
        }

        private JObject Rows(IEnumerable<Stock> stocks, List<string> fields, int total = -1)
        {
            var rows = new JArray();
            foreach (var s in stocks)
            {
                var values = new JObject();
                foreach (var f in fields)
                    if (Data.Value(s, f) is { } v)
                        values[f] = v;
                rows.Add(new JObject { ["s"] = s.Id, ["f"] = values });
            }
            return new JObject { ["rows"] = rows, ["total"] = total < 0 ? rows.Count : total };
        }

        /// <summary>A block, market, link or list of securities, less the exclusions, ordered by a field and paged.</summary>
        private JObject Sorted(JObject args)
        {
            IEnumerable<Stock> set;
            if (args["securities"] is JArray list)
                set = list.Values<string>().Select(id => Data.ById.GetValueOrDefault(id)).Where(s => s is not null);
            else if (args["block"] is { } blockId)
                set = Data.BlockMembers(Data.Blocks.FirstOrDefault(b => (int)b["id"] == (int)blockId));
            else if (args["markets"] is JArray specs)
                set = OfSpecs(specs);
            else if (args["market"] is { Type: JTokenType.String } market)
                // the Shanghai futures list carries its energy exchange's (UCTF) contracts too, which 上能源 picks out
                set = Data.Stocks.Where(s => s.Market == (string)market || (string)market == "USFF" && s.Market == "UCTF");
            else
                set = Data.BlockMembers(Data.Blocks.FirstOrDefault(b => (string)b["link"] == (string)args["link"]));
            var exclude = (int?)args["exclude"] ?? 0;
            var excludeCodes = args["exclude_codes"]?.Values<string>().ToHashSet() ?? new HashSet<string>();
            set = set.Where(s => (exclude & 4) == 0 || !s.IsIndex).Where(s => !excludeCodes.Contains(s.Code) && !excludeCodes.Contains(s.Id));
            var all = set.ToList();
            var sortBy = (string)args["sort_by"] ?? "full_code";
            var order = (int?)args["order"] ?? 0;
            if (order != 0)
            {
                // Numbers before texts; missing values last either way.
                int Compare(Stock x, Stock y)
                {
                    JToken a = Data.Value(x, sortBy), b = Data.Value(y, sortBy);
                    if (a is null || b is null) return a is null ? (b is null ? 0 : 1) : -1;
                    var c = a.Type == JTokenType.String || b.Type == JTokenType.String
                        ? string.CompareOrdinal((string)a, (string)b) : ((double)a).CompareTo((double)b);
                    return order == 1 ? -c : c;
                }
                all.Sort((x, y) => Compare(x, y) is var c && c != 0 ? c : string.CompareOrdinal(x.Id, y.Id));
            }
            var begin = Math.Max(0, (int?)args["begin"] ?? 0);
            var count = (int?)args["count"] ?? 0;
            var page = all.Skip(begin).Take(count > 0 ? count : int.MaxValue);
            return Rows(page, new List<string> { "security_name", sortBy }.Distinct().ToList(), all.Count);
        }

        private JObject Query(string key, HashSet<string> markets)
        {
            var k = key.Trim();
            var found = Data.Stocks.Where(s => markets is null || markets.Count == 0 || markets.Contains(s.Market))
                .Where(s => k.Length > 0 && (s.Code.StartsWith(k, StringComparison.OrdinalIgnoreCase) || s.Pinyin.StartsWith(k, StringComparison.OrdinalIgnoreCase) || s.Name.Contains(k)))
                .OrderBy(s => s.Code.StartsWith(k, StringComparison.OrdinalIgnoreCase) ? 0 : 1).ThenBy(s => s.Id).Take(20);
            return Rows(found, new List<string> { "security_name", "full_code" });
        }

        /// <summary>Series rows ({"s":..,"rows":[..]}), each with its time "t" and the fields asked (all when none).</summary>
        private static JObject Series(Stock s, IEnumerable<JObject> rows, List<string> fields, bool keepDate = false)
        {
            var result = new JArray();
            foreach (var row in rows)
            {
                var r = new JObject();
                foreach (var (name, value) in row)
                    if (name == "t" || fields.Count == 0 || fields.Contains(name) || (keepDate && name == "date_time"))
                        r[name] = value;
                result.Add(r);
            }
            return new JObject { ["s"] = s.Id, ["rows"] = result };
        }

        private static long Unix(DateTime t) => new DateTimeOffset(t).ToUnixTimeSeconds();

        /// <summary>A time packed as minute | hour &lt;&lt; 6 | day &lt;&lt; 11 | month &lt;&lt; 16 | (year - 1900) &lt;&lt; 20.</summary>
        private static long Packed(DateTime t) => t.Minute + (t.Hour << 6) + (t.Day << 11) + (t.Month << 16) + ((long)(t.Year - 1900) << 20);

        private static DateTime Unpacked(long v) => new((int)((v >> 20) & 0xFF) + 1900, (int)((v >> 16) & 0x0F), (int)((v >> 11) & 0x1F), (int)((v >> 6) & 0x1F), (int)(v & 0x3F), 0);

        /// <summary>The trading sessions (hhmm pairs) and call auction of the security's market.</summary>
        private static (int[] Bounds, string Auction) Sessions(Stock s) => s.Market switch
        {
            "UHKM" or "UHKI" => (new[] { 930, 1200, 1300, 1600 }, "0900-0920"),
            "UNQQ" or "UNYN" => (new[] { 930, 1600 }, ""),
            "USFF" or "UDFF" or "UZFF" or "UGFF" => (new[] { 900, 1015, 1030, 1130, 1330, 1500 }, "0855-0900"),
            _ => (new[] { 930, 1130, 1300, 1500 }, "0915-0925"),
        };

        /// <summary>The tape-reading comment on a security at its last trade: its price and its move from the previous close.</summary>
        private static JObject TapeReading(Stock s)
        {
            var (time, price, _) = s.Trades[^1];
            var change = price - s.PrevClose;
            return new JObject
            {
                ["s"] = s.Id, ["id"] = $"tape{time:yyyyMMddHHmm}", ["time"] = time.ToString("yyyy-MM-dd HH:mm:ss"),
                ["title"] = $"{s.Name}{(change >= 0 ? "上涨" : "下跌")}{Math.Abs(change / s.PrevClose):P2}",
                ["summary"] = $"{time:HH:mm} {s.Name}报{price.ToString("F" + s.Decimals)}，较昨收{change.ToString("+0.00;-0.00")}",
            };
        }

        /// <summary>Today's time line: the session bounds packed, the market's zone (seconds west of
        /// UTC) and daylight flag, the trade date, the auction and how many minutes have traded.</summary>
        private static JObject TimeInfo(Stock s)
        {
            var day = MarketData.DateOf(s.Day);
            var (bounds, auction) = Sessions(s);
            var times = bounds.Select(b => day.AddHours(b / 100).AddMinutes(b % 100)).ToList();
            var us = s.Market is "UNQQ" or "UNYN";
            var zone = us ? TimeZoneInfo.FindSystemTimeZoneById("America/New_York") : null;
            var last = s.Trades.Where(t => t.Time.Date == day).Select(t => t.Time).DefaultIfEmpty(times[0]).Max();
            var minutes = 0;
            for (var i = 0; i + 1 < times.Count; i += 2)
                minutes += (int)Math.Clamp((last - times[i]).TotalMinutes, 0, (times[i + 1] - times[i]).TotalMinutes);
            return new JObject
            {
                ["tradedate"] = s.Day.ToString(),
                ["timeindex"] = string.Join(",", times.Select(Packed)),
                ["markettimezone"] = us ? 18000 : -28800,
                ["daylight"] = zone is not null && zone.IsDaylightSavingTime(TimeZoneInfo.ConvertTime(DateTime.UtcNow, zone)) ? 1 : 0,
                ["auctiontime"] = auction,
                ["newminute"] = minutes,
            };
        }

        /// <summary>A point a minute of trading: price, cumulative volume and amount, average price.</summary>
        private static IEnumerable<JObject> TrendPoints(Stock s)
        {
            double volume = 0, amount = 0;
            foreach (var minute in s.Trades.GroupBy(t => t.Time.Date == MarketData.DateOf(s.Day) ? t.Time : MarketData.DateOf(s.Day).AddHours(15)).Select(g => g.ToList()))
            {
                volume += minute.Sum(t => t.Volume);
                amount += minute.Sum(t => s.AmountOf(t.Volume, t.Price));
                yield return new JObject
                {
                    ["t"] = Unix(minute[0].Time.Date == MarketData.DateOf(s.Day) ? minute[0].Time : MarketData.DateOf(s.Day).AddHours(15)),
                    ["latest"] = minute[^1].Price,
                    ["transaction_volume"] = volume,
                    ["transaction_amount"] = Math.Round(amount),
                    ["average_price"] = Math.Round(amount / volume, 4),
                    ["rise_trend"] = Math.Round((minute[^1].Price - s.PrevClose) / s.PrevClose * 100, 4),
                };
            }
        }

        private static IEnumerable<JObject> TradeRows(Stock s)
        {
            var previous = s.PrevClose;
            for (var i = 0; i < s.Trades.Count; i++)
            {
                var t = s.Trades[i];
                yield return new JObject
                {
                    ["t"] = Unix(t.Time),
                    ["hms"] = t.Time.Hour * 10000 + t.Time.Minute * 100 + t.Time.Second,
                    ["latest"] = t.Price,
                    ["transaction_volume"] = t.Volume,
                    ["latest_transaction_volume"] = t.Volume,
                    ["transaction_count"] = i + 1,
                    ["volclass"] = t.Price >= previous ? 1 : 2,
                };
                previous = t.Price;
            }
        }

        /// <summary>Candles of the period id: minutes from the ticks of the day, days from the bars (the
        /// last one live), weeks, months, seasons and years aggregated from the days; ex-rights applied.</summary>
        private static IEnumerable<JObject> Candles(Stock s, int period, int start, string end, int right)
        {
            var unit = period & 0xF000;
            var n = Math.Max(1, period & 0x0FFF);
            var days = s.Bars.Select(b => (double[])b.Clone()).ToList();
            var today = days[^1];
            (today[2], today[3], today[4], today[5], today[6]) = (s.High, s.Low, s.Latest, s.Volume, Math.Round(s.Amount));
            foreach (var div in s.Divs)
                foreach (var bar in days)
                {
                    var before = bar[0] < div[0];
                    for (var i = 1; i <= 4; i++)
                    {
                        if (right == 1 && before) bar[i] = Math.Round((bar[i] - div[1]) / (1 + div[2]), s.Decimals);
                        if (right == 2 && !before) bar[i] = Math.Round(bar[i] * (1 + div[2]) + div[1], s.Decimals);
                    }
                }
            List<(long Key, List<double[]> Bars)> groups;
            if (unit == 0x3000)
            {
                var minutes = s.Trades.Where(t => t.Time.Date == MarketData.DateOf(s.Day))
                    .Select(t => new[] { Unix(t.Time), t.Price, t.Price, t.Price, t.Price, t.Volume, s.AmountOf(t.Volume, t.Price) }).ToList();
                groups = minutes.GroupBy(m => (long)m[0] / (60 * n)).Select(g => (g.Key, g.ToList())).ToList();
            }
            else
                groups = days.GroupBy(b => unit switch
                {
                    0x5000 => (long)MarketData.DateOf((int)b[0]).AddDays(-(((int)MarketData.DateOf((int)b[0]).DayOfWeek + 6) % 7)).ToOADate(),
                    0x6000 => (long)b[0] / 10000 * 100 + ((long)b[0] / 100 % 100 - 1) / n,
                    0x7000 => (long)b[0] / 10000,
                    _ => (long)b[0],
                }).Select(g => (g.Key, g.ToList())).ToList();
            var rows = new List<JObject>();
            var prevClose = unit == 0x3000 ? s.PrevClose : double.NaN;
            foreach (var (_, bars) in groups)
            {
                var last = bars[^1];
                rows.Add(new JObject
                {
                    ["date_time"] = (long)last[0],
                    ["open"] = bars[0][1], ["high"] = bars.Max(b => b[2]), ["low"] = bars.Min(b => b[3]), ["close"] = last[4],
                    ["prev_close"] = double.IsNaN(prevClose) ? bars[0][1] : prevClose,
                    ["transaction_volume"] = bars.Sum(b => b[5]), ["transaction_amount"] = Math.Round(bars.Sum(b => b[6])),
                    ["turnover_rate"] = s.Float > 0 ? Math.Round(bars.Sum(b => b[5]) / s.Float * 100, 4) : 0,
                    ["outstanding_shares"] = s.Float,
                });
                prevClose = last[4];
            }
            // end and a negative start: yyyyMMdd for days and longer, a packed time (see Packed) for
            // minutes, whose candles carry Unix seconds; end "0" the latest
            long Bound(long v) => unit == 0x3000 ? Unix(Unpacked(v)) : v % 100000000;
            if (long.TryParse(end, out var e) && e > 0)
                rows = rows.Where(r => (long)r["date_time"] <= Bound(e)).ToList();
            if (start < 0)
                rows = rows.Where(r => (long)r["date_time"] >= Bound(-start)).ToList();
            else if (start > 0)
                rows = rows.TakeLast(start).ToList();
            return rows;
        }
    }

    public class QuoteServerV2 : QuoteServer
    {
        public QuoteServerV2() : base("PortV2") { }
        public override string Name => $"quote server V2 on 127.0.0.1:{Port}";
    }

    public class QuoteServerV3 : QuoteServer
    {
        public QuoteServerV3() : base("PortV3") { }
        public override string Name => $"quote server V3 on 127.0.0.1:{Port}";
    }
}
