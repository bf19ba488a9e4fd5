// Stand-in for the maker's quote data servers, continued: the statistics, stock-picking, event,
// finance, fund-flow, file (market change, option products), industry, block-tree and stock-link answers, each computed from MarketData (see QuoteServer).
using Newtonsoft.Json.Linq;

namespace StandIn.Servers.Quote
{
    public abstract partial class QuoteServer
    {
        // The link table naming the block of each sector index, by the index's code.
        private const string SectorLinkTable = "stock_48_X_K";
        private const string LimitUpFormula = "1073876040", BrokenLimitFormula = "1073876042";
        // Short-term event ids the terminal names: big buy, big sell, quick rise, quick fall, sealed at limit up.
        private const int BigBuy = 1074269398, BigSell = 1074269399, QuickRise = 1074269404, QuickFall = 1074269405, LimitUp = 1074269400;

        private JToken Statistics(string op, JObject args) => op switch
        {
            "statselect" => Rows(OfSpecs((JArray)args["markets"]).Where(s => Picks(s, (string)args["formula"])), new List<string> { "security_name", "latest", "rise_percentage" }),
            "statscalc" => Rows(args["securities"]!.Values<string>().Select(id => Data.ById.GetValueOrDefault(id)).Where(s => s is not null), Fields(args)),
            "statssort" => Sorted(args),
            "wencai" => Wencai(args),
            "events" => EventRows(Wanted(args).SelectMany(Events)
                .Where(e => (long?)args["before"] is not > 0 || Unix(e.Time) * 1_000_000 < (long)args["before"])
                .Where(e => args["types"] is not JArray { Count: > 0 } types || types.Values<string>().Contains(e.Type.ToString()))
                .OrderByDescending(e => e.Time).Take(Math.Max(1, (int?)args["count"] ?? 50))),
            "finance" => FinanceRows(StockOf(args), Fields(args)),
            "finance_standard" => FinanceStandard(ByCode((string)args["code"])),
            "finance_terms" => new JObject { ["status_code"] = 0, ["data"] = new JArray(((JObject)Data.Settings["finance_terms"]!).Properties().Select(p => new JObject { ["index_name"] = p.Name, ["index_explain"] = p.Value })) },
            "finance_core" => FinanceCore(ByCode((string)args["code"])),
            "mainfund" => MainFund(StockOf(args)),
            "file" => (string)args["path"] switch
            {
                "/zx/freeclient/homepage/marketchange.json" => new JObject { ["text"] = MarketChange().ToString(Newtonsoft.Json.Formatting.None) },
                "/option/optionkinds.json" => new JObject { ["text"] = Data.Settings["option_kinds"]!.ToString(Newtonsoft.Json.Formatting.None) },
                _ => throw new KeyNotFoundException($"no file {args["path"]}"),
            },
            "industries" => Industries((string)args["security"]),
            // a line "security,industry name,industry security" each: the industry is the block named as the security's, by its link
            "industryname" => new JObject { ["text"] = string.Concat(args["securities"]!.Values<string>().Select(id => Data.ById.GetValueOrDefault(id)).Where(s => s is not null)
                .Select(s => $"{s.Id},{s.Industry},{Data.Blocks.FirstOrDefault(b => (string)b["name"] == s.Industry)?["link"]}\n")) },
            "blocks" => new JObject { ["rows"] = new JArray(Data.Blocks.Select(b => new JObject
            {
                ["id"] = b["id"], ["name"] = b["name"], ["link"] = b["link"], ["count"] = Data.BlockMembers(b).Count(),
                ["markets"] = b["markets"] ?? new JArray(), ["prefix"] = new JArray(MarketData.Prefixes(b)),
            })) },
            "stocklink" => new JObject { ["tables"] = new JObject { [SectorLinkTable] = new JObject(
                Data.Blocks.Where(b => b["link"] is not null).Select(b => new JProperty(((string)b["link"]).Substring(4), ((int)b["id"]).ToString("X")))) } },
            _ => null,
        };

        /// <summary>The stocks of specs "MARKET(code,code,)"; no codes means the whole market.</summary>
        private IEnumerable<Stock> OfSpecs(JArray specs) => specs.Values<string>().SelectMany(spec =>
        {
            var open = spec.IndexOf('(');
            var market = open < 0 ? spec : spec.Substring(0, open);
            var codes = open < 0 ? new HashSet<string>() : spec.Substring(open + 1).TrimEnd(')').Split(',', StringSplitOptions.RemoveEmptyEntries).ToHashSet();
            return Data.Stocks.Where(s => s.Market == market && (codes.Count == 0 || codes.Contains(s.Code)));
        }).Distinct();

        private static bool Picks(Stock s, string formula)
        {
            var limit = MarketData.Limit(s, 1);
            return formula switch
            {
                LimitUpFormula => s.Latest >= limit,
                BrokenLimitFormula => s.High >= limit && s.Latest < limit,
                _ => throw new ArgumentException($"unknown formula {formula}"),
            };
        }

        /// <summary>The columns of the picking service that the data file maps to quote fields; others stay empty.</summary>
        private JObject Wencai(JObject args)
        {
            var columns = (JArray)args["columns"]!;
            var map = (JObject)Data.Settings["wencai"]!;
            var rows = new JArray();
            foreach (var s in args["securities"]!.Values<string>().Select(id => Data.ById.GetValueOrDefault(id)).Where(s => s is not null))
            {
                var values = new JObject();
                for (var i = 0; i < columns.Count; i++)
                    if ((string)map[(string)columns[i]["text"] ?? string.Empty] is { } field && Data.Value(s, field) is { } v)
                        values[i.ToString()] = v;
                rows.Add(new JObject { ["s"] = s.Id, ["f"] = values });
            }
            return new JObject { ["columns"] = columns, ["rows"] = rows };
        }

        /// <summary>The A shares of an exchange, by its index market (USHI, USZI).</summary>
        private IEnumerable<Stock> ExchangeOf(string market) => Data.Stocks.Where(s => !s.IsIndex && s.Market.StartsWith(market?.Substring(0, 3) ?? "-"));

        private IEnumerable<Stock> Wanted(JObject args)
        {
            var market = (string)args["market"];
            if (market is "USHI" or "USZI")
                return ExchangeOf(market);
            var codes = args["codes"]?.Values<string>().ToHashSet() ?? new HashSet<string>();
            return Data.Stocks.Where(s => s.Market == market && (codes.Count == 0 || codes.Contains(s.Code)));
        }

        private record Event(Stock Stock, DateTime Time, int Type, double Number, double Price, double Rise);

        /// <summary>The events of a stock's trades: a trade of over three times the average volume is a
        /// big buy or sell by its direction, a move of over 1% within five trades a quick rise or fall,
        /// a trade that reaches the limit up sealed there.</summary>
        private static IEnumerable<Event> Events(Stock s)
        {
            var average = s.Trades.Average(t => t.Volume);
            var limit = MarketData.Limit(s, 1);
            for (var i = 1; i < s.Trades.Count; i++)
            {
                var (time, price, volume) = s.Trades[i];
                var rise = Math.Round((price - s.PrevClose) / s.PrevClose * 100, 2);
                if (volume > 3 * average)
                    yield return new Event(s, time, price >= s.Trades[i - 1].Price ? BigBuy : BigSell, volume, price, rise);
                var before = s.Trades[Math.Max(0, i - 5)].Price;
                var move = (price - before) / before * 100;
                if (Math.Abs(move) > 1)
                    yield return new Event(s, time, move > 0 ? QuickRise : QuickFall, Math.Round(move, 2), price, rise);
                if (price >= limit && s.Trades[i - 1].Price < limit)
                    yield return new Event(s, time, LimitUp, volume, price, rise);
            }
        }

        /// <summary>Event rows; an event's time_stamp is in Unix microseconds, as the watch assist reads it.</summary>
        private static JObject EventRows(IEnumerable<Event> events) => new()
        {
            ["rows"] = new JArray(events.Select(e => new JObject
            {
                ["s"] = e.Stock.Id,
                ["f"] = new JObject
                {
                    ["time_stamp"] = Unix(e.Time) * 1_000_000, ["unusual_type"] = e.Type, ["transaction_amount"] = e.Number,
                    ["open_vol"] = e.Price, ["transaction_count"] = e.Rise,
                },
            })),
        };

        private Stock ByCode(string code) => Data.Stocks.FirstOrDefault(s => s.Code == code && s.Finance.Count > 0) ?? throw new KeyNotFoundException($"no finance of {code}");

        private static long ReportTime(double date) => new DateTimeOffset(MarketData.DateOf((int)date), TimeSpan.Zero).ToUnixTimeSeconds();

        // The columns of a day candle; a candle request naming none of them asks for report fields.
        private static readonly string[] BarFields = { "date_time", "open", "high", "low", "close", "prev_close", "transaction_volume", "transaction_amount", "turnover_rate", "outstanding_shares" };

        /// <summary>Day candles of report fields (such as JYJE): one a report, dated yyyyMMdd, oldest first.</summary>
        private static JObject ReportCandles(Stock s, List<string> fields) => new()
        {
            ["s"] = s.Id,
            ["rows"] = new JArray(s.Finance.Select(r =>
            {
                var row = new JObject { ["date_time"] = (long)r[0] };
                if (fields.Contains("YYZSR")) row["YYZSR"] = r[1];
                if (fields.Contains("KFJLR")) row["KFJLR"] = r[2];
                return row;
            })),
        };

        private static JObject FinanceRows(Stock s, List<string> fields) => new()
        {
            ["s"] = s.Id,
            ["rows"] = new JArray(s.Finance.Select(r =>
            {
                var row = new JObject { ["date_time"] = ReportTime(r[0]) };
                if (fields.Count == 0 || fields.Contains("YYZSR")) row["YYZSR"] = r[1];
                if (fields.Count == 0 || fields.Contains("KFJLR")) row["KFJLR"] = r[2];
                return row;
            })),
        };

        private static JObject FinanceStandard(Stock s)
        {
            var last = s.Finance[^1];
            var indexes = new (string Name, double Value)[]
            {
                ("每股收益", s.Eps), ("每股净资产", s.Bps), ("净资产收益率", Math.Round(s.Eps / s.Bps * 100, 2)), ("净利率", Math.Round(last[2] / last[1] * 100, 2)),
            };
            return new JObject
            {
                ["status_code"] = 0,
                ["data"] = new JObject
                {
                    ["report_data"] = new JObject { ["content"] = $"{(int)last[0]}报告期以下主要指标" },
                    ["index_list"] = new JArray(indexes.Select(i => new JObject { ["index_name"] = i.Name, ["value"] = i.Value.ToString("0.##") })),
                },
            };
        }

        /// <summary>Year-on-year growth of revenue and profit in the latest report: a highlight when up, a risk when down.</summary>
        private static JObject FinanceCore(Stock s)
        {
            var last = s.Finance[^1];
            var yearAgo = s.Finance.FirstOrDefault(r => (int)r[0] == (int)last[0] - 10000);
            var items = new JArray();
            if (yearAgo is not null)
                foreach (var (module, i) in new[] { ("营业收入", 1), ("扣非净利润", 2) })
                {
                    var growth = Math.Round((last[i] - yearAgo[i]) / Math.Abs(yearAgo[i]) * 100, 2);
                    items.Add(new JObject { ["module"] = module, ["properties"] = growth >= 0 ? "财务亮点" : "风险提示", ["value"] = $"{module}同比{(growth >= 0 ? "增长" : "下降")}{Math.Abs(growth)}%" });
                }
            return new JObject { ["code"] = 0, ["data"] = items };
        }

        /// <summary>Today's trades by size (amount ≥ 1e6 super, ≥ 2e5 large, ≥ 4e4 medium, else small),
        /// bought when the price did not fall: amounts and their share of the whole.</summary>
        private static JObject MainFund(Stock s)
        {
            var row = new JObject { ["full_code"] = s.Id };
            var buy = new double[5];
            var sell = new double[5];
            var previous = s.PrevClose;
            foreach (var (_, price, volume) in s.Trades)
            {
                var amount = price * volume;
                var size = amount >= 1e6 ? 1 : amount >= 2e5 ? 2 : amount >= 4e4 ? 3 : 4;
                (price >= previous ? buy : sell)[size] += amount;
                previous = price;
            }
            var total = buy.Sum() + sell.Sum();
            row["transaction_amount"] = Math.Round(total);
            for (var i = 1; i <= 4; i++)
            {
                row[$"BIGBUYMONEY{i}"] = Math.Round(buy[i]);
                row[$"BIGSELLMONEY{i}"] = Math.Round(sell[i]);
                row[$"P_BIGBUYMONEY{i}"] = Math.Round(buy[i] / total * 100, 2);
                row[$"P_BIGSELLMONEY{i}"] = Math.Round(sell[i] / total * 100, 2);
            }
            return new JObject { ["rows"] = new JArray(row) };
        }

        /// <summary>Blocks with members that moved over 2% today: those members as code:name, stronger
        /// or weaker by their moves, at their newest trade.</summary>
        private JArray MarketChange()
        {
            var result = new JArray();
            foreach (var block in Data.Blocks.Where(b => b["members"] is not null))
            {
                var members = Data.BlockMembers(block).Where(s => Math.Abs(s.Latest - s.PrevClose) / s.PrevClose > 0.02).ToList();
                var rise = members.Select(s => s.Latest - s.PrevClose).DefaultIfEmpty().Average();
                if (members.Count > 0)
                    result.Add(new JObject
                    {
                        ["maintitle"] = $"{block["name"]}板块{(rise > 0 ? "走强" : "走弱")}",
                        ["stocklist"] = string.Join(",", members.Select(s => $"{s.Code}:{s.Name}")),
                        ["rtime"] = Unix(members.Max(s => s.Trades[^1].Time)),
                    });
            }
            return result;
        }

        /// <summary>The other sectors sharing stocks with the sector of the security.</summary>
        private JObject Industries(string link)
        {
            var sector = Data.Blocks.FirstOrDefault(b => (string)b["link"] == link) ?? throw new KeyNotFoundException($"no sector {link}");
            var ids = Data.BlockMembers(sector).Select(s => s.Id).ToHashSet();
            // sectors are the blocks of named members (the market blocks an index links to are not)
            var rows = Data.Blocks.Where(b => b != sector && b["link"] is not null && b["members"] is not null && Data.BlockMembers(b).Any(s => ids.Contains(s.Id)))
                .Select(b => new JObject { ["s"] = b["link"], ["f"] = new JObject { ["security_name"] = b["name"] } });
            return new JObject { ["rows"] = new JArray(rows) };
        }
    }
}
