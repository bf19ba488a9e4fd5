// Stand-in for the maker's quote data: the market of data/market.json (securities with daily bars
// and one day of ticks, blocks, news) and the live state the quote servers compute answers from.
// Step() plays small live changes: a new trade moves a security's price within its board's limits
// (a share sealed at a limit stays there) and adds to its volume.
using Newtonsoft.Json.Linq;

namespace StandIn.Servers.Quote
{
    public class Stock
    {
        public string Id, Name, Pinyin, Industry;
        public double Shares, Float, Free, Eps, Bps, PrevClose;
        public double PerShare;                          // an index: its members' average price per share, at which its volume trades
        public int Decimals;
        public int Listed;                               // yyyyMMdd of the listing, 0 when long before the bars
        public List<double[]> Bars = new();              // date, open, high, low, close, volume, amount
        public List<(DateTime Time, double Price, double Volume)> Trades = new();
        public List<double[]> Divs = new();              // date, cash per share, bonus shares per share
        public List<double[]> Finance = new();           // report date, revenue (YYZSR), deducted net profit (KFJLR), net profit (zxjlr), liabilities (FZHJ), operating, investing and financing cash flows
        public double Open, High, Low, Latest, Volume, Amount;

        public string Market => Id.Length > 4 && Id.StartsWith("UKQBYG") ? "UKQBYG" : Id.Substring(0, 4);
        public string Code => Id.Substring(Market.Length);
        public bool IsIndex => Market is "USHI" or "USZI" or "UHKI" or "UUSI" or "URFI";
        public int Day => (int)Bars[^1][0];
        /// <summary>The amount of a trade: its volume at its price, an index's at its members' price per share.</summary>
        public double AmountOf(double volume, double price) => volume * (PerShare > 0 ? PerShare : price);
    }

    public class MarketData
    {
        public readonly List<Stock> Stocks = new();
        public readonly Dictionary<string, Stock> ById = new();
        public readonly JArray Blocks, News;
        public readonly JObject Settings;
        private readonly Random random = new(11);

        public MarketData(string path)
        {
            Settings = JObject.Parse(File.ReadAllText(path));
            Blocks = (JArray)Settings["blocks"];
            News = (JArray)Settings["news"];
            foreach (var s in Settings["securities"]!)
            {
                var stock = new Stock
                {
                    Id = (string)s["s"], Name = (string)s["name"], Pinyin = (string)s["py"], Industry = (string)s["industry"],
                    Shares = (double)s["shares"], Float = (double)s["float"], Free = (double?)s["free"] ?? 0, Eps = (double)s["eps"], Bps = (double)s["bps"],
                    PrevClose = (double)s["prev"], Listed = (int?)s["listed"] ?? 0,
                };
                stock.Decimals = stock.Market is "USHB" or "UHKM" ? 3 : 2;
                stock.Bars = s["bars"]!.Select(b => b.Select(v => (double)v).ToArray()).ToList();
                stock.Divs = s["divs"]?.Select(b => b.Select(v => (double)v).ToArray()).ToList() ?? new();
                stock.Finance = s["finance"]?.Select(b => b.Select(v => (double)v).ToArray()).ToList() ?? new();
                var day = DateOf(stock.Day);
                foreach (var t in s["ticks"]!)
                    stock.Trades.Add((day.AddHours((int)t[0] / 100).AddMinutes((int)t[0] % 100), (double)t[1], (double)t[2]));
                var today = stock.Bars[^1];
                (stock.Open, stock.High, stock.Low) = (today[1], today[2], today[3]);
                stock.Latest = stock.Trades[^1].Price;
                stock.Volume = stock.Trades.Sum(t => t.Volume);
                stock.Amount = stock.Trades.Sum(t => t.Volume * t.Price);
                Stocks.Add(stock);
                ById[stock.Id] = stock;
            }
            // an index's amount is its volume at the price per share of its block's members (else its exchange's shares) that day
            foreach (var index in Stocks.Where(s => s.IsIndex))
            {
                var members = BlockMembers(Blocks.FirstOrDefault(b => (string)b["link"] == index.Id)).ToList();
                if (members.Count == 0)
                    members = Stocks.Where(m => !m.IsIndex && m.Market[..3] == index.Market[..3]).ToList();
                if (members.Sum(m => m.Volume) is var volume and > 0)
                    index.Amount = index.Volume * (index.PerShare = members.Sum(m => m.Amount) / volume);
                foreach (var bar in index.Bars)
                    if (members.Select(m => m.Bars.FirstOrDefault(b => b[0] == bar[0])).Where(b => b is not null).ToList() is var days && days.Sum(b => b[5]) > 0)
                        bar[6] = Math.Round(bar[5] * days.Sum(b => b[6]) / days.Sum(b => b[5]));
            }
        }

        public static DateTime DateOf(int yyyymmdd) => new(yyyymmdd / 10000, yyyymmdd / 100 % 100, yyyymmdd % 100);

        /// <summary>One live trade on a few securities; returns those that changed.</summary>
        public List<Stock> Step()
        {
            var changed = new List<Stock>();
            lock (this)
                foreach (var stock in Stocks.Where(_ => random.NextDouble() < 0.3))
                {
                    var (down, up) = (Limit(stock, -1), Limit(stock, 1));
                    var price = Math.Round(stock.Latest * (1 + (random.NextDouble() - 0.5) * 0.004), stock.Decimals);
                    // a share sealed at its board's limit trades there; the others move within the limits
                    price = !stock.IsIndex && (stock.Latest >= up || stock.Latest <= down) ? stock.Latest : Math.Clamp(price, down, up);
                    var volume = 100 * random.Next(1, 50);
                    stock.Latest = price;
                    stock.High = Math.Max(stock.High, price);
                    stock.Low = Math.Min(stock.Low, price);
                    stock.Volume += volume;
                    stock.Amount += stock.AmountOf(volume, price);
                    stock.Trades.Add((DateTime.Now, price, volume));
                    changed.Add(stock);
                }
            return changed;
        }

        /// <summary>The securities of a block: by its markets (and code prefix) or its members.</summary>
        public IEnumerable<Stock> BlockMembers(JToken block)
        {
            if (block?["members"] is JArray members)
                return members.Select(m => ById.GetValueOrDefault((string)m)).Where(s => s is not null);
            var markets = block?["markets"]?.Values<string>().ToHashSet() ?? new HashSet<string>();
            var prefixes = Prefixes(block);
            return Stocks.Where(s => markets.Contains(s.Market) && (prefixes.Count == 0 || prefixes.Any(s.Code.StartsWith)));
        }

        /// <summary>The code prefixes of a block's markets: one, a list, or none for whole markets.</summary>
        public static List<string> Prefixes(JToken block) => block?["prefix"] switch
        {
            JArray list => list.Values<string>().ToList(),
            JValue { Type: JTokenType.String } one => new List<string> { (string)one },
            _ => new List<string>(),
        };

        /// <summary>Days in a row, today the last, that closed at the limit up (0 when today did not).</summary>
        public static int LimitUpStreak(Stock s)
        {
            if (s.IsIndex)
                return 0;
            var rate = LimitRate(s);
            var closes = s.Bars.Select(b => b[4]).SkipLast(1).Append(s.Latest).ToList();
            var n = 0;
            for (var i = closes.Count - 1; i > 0; i--, n++)
                if (closes[i] < Math.Round((i == closes.Count - 1 ? s.PrevClose : closes[i - 1]) * (1 + rate), s.Decimals))
                    break;
            return n;
        }

        /// <summary>The daily price limit of a share's board: 20% on ChiNext (300) and STAR (688), 30% on the Beijing exchange, else 10%.</summary>
        public static double LimitRate(Stock s) => s.Market == "USTM" ? 0.3 : s.Code.StartsWith("300") || s.Code.StartsWith("688") ? 0.2 : 0.1;

        /// <summary>The limit price up (side 1) or down (side -1) from the previous close.</summary>
        public static double Limit(Stock s, int side) => Math.Round(s.PrevClose * (1 + side * LimitRate(s)), s.Decimals);

        private static double UpLimit(Stock s) => Limit(s, 1);

        /// <summary>Net volume of the large trades (at least the average trade; bought on an uptick, sold on a downtick) and its amount.</summary>
        private static (double Volume, double Amount) LargeNet(Stock s)
        {
            double average = s.Trades.Average(t => t.Volume), volume = 0, amount = 0;
            for (var i = 1; i < s.Trades.Count; i++)
                if (s.Trades[i].Volume >= average && Math.Sign(s.Trades[i].Price - s.Trades[i - 1].Price) is var side and not 0)
                    (volume, amount) = (volume + side * s.Trades[i].Volume, amount + side * s.AmountOf(s.Trades[i].Volume, s.Trades[i].Price));
            return (volume, amount);
        }

        /// <summary>The value of a field of a security now: a number, a text, or null for a field it lacks.</summary>
        public JToken Value(Stock s, string field)
        {
            double limit = Math.Round(s.PrevClose * LimitRate(s), s.Decimals);
            double N(double v) => Math.Round(v, 4);
            double Level(int i, int side) => Math.Round(s.Latest + side * i * Math.Pow(10, -s.Decimals), s.Decimals);
            if (field.StartsWith("bid_price_") || field.StartsWith("ask_price_"))
                return s.IsIndex ? null : Level(int.Parse(field.Substring(10)) - (field[0] == 'b' ? 1 : 0), field[0] == 'b' ? -1 : 1);
            if (field.StartsWith("bid_count_") || field.StartsWith("ask_count_"))
                return s.IsIndex ? null : 100 * (1 + (int)(s.Volume / 1000 + int.Parse(field.Substring(10)) * 7) % 500);
            // the members of the block the security is the index of (none for others)
            List<Stock> Members() => BlockMembers(Blocks.FirstOrDefault(b => (string)b["link"] == s.Id)).ToList();
            // an index's shares and capitalization: the sum over its members (its PE: their market value over their earnings)
            JToken OfMembers(Func<Stock, double> value) => Members() is { Count: > 0 } members ? Math.Round(members.Sum(value)) : null;
            // the five levels of the bid (or ask) book: their volume, or their money at their prices; an index's sums its members'
            double Book(Stock m, string side, bool money) => Enumerable.Range(1, 5).Sum(i => (double)Value(m, $"{side}_count_{i}") * (money ? (double)Value(m, $"{side}_price_{i}") : 1));
            JToken BookOf(string side, bool money) => s.IsIndex ? OfMembers(m => Book(m, side, money)) : Book(s, side, money);
            // the latest report, and the one a year before it
            var report = s.Finance.Count > 0 ? s.Finance[^1] : null;
            var yearAgo = s.Finance.FirstOrDefault(r => report is not null && (int)r[0] == (int)report[0] - 10000);
            return field switch
            {
                "rise_per_five_minutes" or "BLOCK_ACCER" => N(s.Latest / s.Trades.LastOrDefault(t => t.Time <= s.Trades[^1].Time.AddMinutes(-5), s.Trades[0]).Price * 100 - 100),
                "DDE" or "BLOCK_DDE" => N(LargeNet(s).Volume / (s.Float > 0 ? s.Float : s.Volume) * 100),
                "DDE_MONEY" => Math.Round(LargeNet(s).Amount),
                "rise_count" => Members() is { Count: > 0 } members ? members.Count(m => m.Latest > m.PrevClose) : null,
                "fall_count" => Members() is { Count: > 0 } members ? members.Count(m => m.Latest < m.PrevClose) : null,
                "PPJS" => Members() is { Count: > 0 } members ? members.Count(m => m.Latest == m.PrevClose) : null,
                "rise_limit_count" => Members() is { Count: > 0 } members ? members.Count(m => m.Latest >= UpLimit(m)) : null,
                "RiseLimitState" => LimitUpStreak(s) is var n and > 0 ? (n << 16) | n : 0,
                "RiseLimitType" => s.IsIndex || s.Latest < s.PrevClose + limit ? 0 : s.Open >= s.PrevClose + limit ? (s.Low >= s.PrevClose + limit ? 30 : 20) : 10,
                "YYZSR" => s.Finance.Count > 0 ? s.Finance[^1][1] : null,
                "KFJLR" => s.Finance.Count > 0 ? s.Finance[^1][2] : null,
                "zxjlr" => report?[3],
                "JLRZZL" => yearAgo is null ? null : N((report[3] - yearAgo[3]) / Math.Abs(yearAgo[3]) * 100),
                "total_shareholders_equity" => report is null ? null : Math.Round(s.Bps * s.Shares),
                "ZCZJ" => report is null ? null : Math.Round(s.Bps * s.Shares) + report[4],
                "FZHJ" => report?[4],
                "JYJE" => report?[5],
                "TZXJLJE" => report?[6],
                "CZXJLJE" => report?[7],
                "bid_count" or "ask_count" => BookOf(field[..3], false),
                "BUYMONEY5" => BookOf("bid", true),
                "SELLMONEY5" => BookOf("ask", true),
                "security_name" => s.Name,
                "full_code" => s.Id,
                "industry" => s.Industry,
                "latest" or "close" => s.Latest,
                "open" => s.Open,
                "high" => s.High,
                "low" => s.Low,
                "prev_close" or "pre_settlement" => s.PrevClose,
                "rise_amount" or "rise_amountplus" or "futures_rise_amount" => N(s.Latest - s.PrevClose),
                "rise_percentage" or "futures_rise_percentage" => N((s.Latest - s.PrevClose) / s.PrevClose * 100),
                "amplitude" or "amplitudeplus" => N((s.High - s.Low) / s.PrevClose * 100),
                "transaction_volume" or "business_volume" => s.Volume,
                "transaction_volume_shou" => Math.Floor(s.Volume / 100),
                "transaction_amount" => Math.Round(s.Amount),
                "average_price" => s.Volume > 0 ? N(s.Amount / s.Volume) : s.Latest,
                "transaction_count" or "trading_count" => s.Trades.Count,
                "latest_transaction_volume" or "transactionLatestVolume" => s.Trades[^1].Volume,
                "turnover_rate" => s.Float > 0 ? N(s.Volume / s.Float * 100) : null,
                "real_turnover_rate" => s.Free > 0 ? N(s.Volume / s.Free * 100) : null,
                "volume_ratio" => N(s.Volume / (s.Bars.SkipLast(1).TakeLast(5).Average(b => b[5]) + 1)),
                "total_capitalization" or "ZGB" => s.IsIndex ? OfMembers(m => m.Shares) : s.Shares,
                "outstanding_shares" => s.Float,
                "market_capitalization" => s.IsIndex ? OfMembers(m => m.Shares * m.Latest) : s.Shares > 0 ? Math.Round(s.Shares * s.Latest) : null,
                "shared_capitalization" or "LTSZ" => s.IsIndex ? OfMembers(m => m.Float * m.Latest) : s.Float > 0 ? Math.Round(s.Float * s.Latest) : null,
                "price_to_earning_ratio" or "dynamic_price_earning_ratio" or "price_to_earning_ratio_new" or "static_price_earnings" or "price_earnings_ttm" => s.IsIndex ? (Members() is { Count: > 0 } members && members.Sum(m => m.Shares * m.Eps) is var earnings and > 0 ? N(members.Sum(m => m.Shares * m.Latest) / earnings) : null)
                    : s.Eps > 0 ? N(s.Latest / s.Eps) : null,
                "price_to_book_ratio" => s.Bps > 0 ? N(s.Latest / s.Bps) : null,
                "upperlim" => s.IsIndex ? null : s.PrevClose + limit,
                "lowerlim" => s.IsIndex ? null : s.PrevClose - limit,
                // the rise over the last 5, 10 or 20 days: today's price against the close that many bars back
                "ZHANGDIFU_5D" or "ZHANGDIFU_10D" or "ZHANGDIFU_20D" when int.Parse(field[10..^1]) is var n && s.Bars.Count > n => N((s.Latest / s.Bars[^(n + 1)][4] - 1) * 100),
                "year_high" => s.Bars.Max(b => b[2]),
                "year_low" => s.Bars.Min(b => b[3]),
                "FXJ" => s.Bars[0][1],
                // the rise this year: today's price against the last close of the year before (the first open when the bars start this year)
                "NCZJ" => N((s.Latest / (s.Bars.LastOrDefault(b => (int)b[0] / 10000 < s.Day / 10000)?[4] ?? s.Bars[0][1]) - 1) * 100),
                // the trading phase by the clock: closed (E), Shanghai's (C1) or Shenzhen's (O0) call auction, trading (T)
                "stop_brand" => DateTime.Now.TimeOfDay is var t && (t < new TimeSpan(9, 15, 0) || t >= new TimeSpan(15, 0, 0)) ? "E0"
                    : t < new TimeSpan(9, 25, 0) ? (s.Market.StartsWith("USH") ? "C1" : "O0") : "T0",
                "date_time" => s.Day,
                "time_stamp" => new DateTimeOffset(s.Trades[^1].Time).ToUnixTimeSeconds(),
                "in_volume" or "new_in_volume" => Math.Floor(s.Volume * 0.48),
                "out_volume" => s.Volume - Math.Floor(s.Volume * 0.48),
                _ => null,
            };
        }
    }
}
