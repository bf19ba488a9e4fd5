// Stand-in for the maker's web services behind WebServer: each answer is computed from the market data
// file (Quote/data/market.json), in the shape its caller parses. Routes (any host):
//   /proxy/f10/arsenal/finance/stock/index/list/?code=      DrabeTia.Util FinanceHelper, newest standard indicators
//   /proxy/f10/arsenal/finance/stock/index/explain/?code=   DrabeTia.Util FinanceHelper, how each indicator is got
//   /java-extended-api/stockanalysis/get_stock_finance_by_code?stock_code=   core interpretation
//   /api/tradeday/get/                                      trade days, newest first, from the bars' dates
//   /transfer/index/index/?app=21&code=                     stock gene (limit-ups in the bars), GBK
//   /transfer/index/index?app=19                            new-user recommendations: A shares ranked by strategy
//   /stockrecommend/company/highlight/stock/{code}/market/{id}/   company highlight from the data
//   /api/stockph/simple/f10/{code}                          simple F10 (industry, blocks, shares, dividends)
//   /app/fixed/v1/operation/..., /pc/timeline/v1/base/{type}/{market}/{code}/...   news of the data file
//   /api/query?question=上市天数<=N                          stock picking: the stocks listed within N days of the bars' last day
//   /q?ts=                                                  login-error counter; answers the hits counted
//   /operationapi/systemtime                                daily-active report (User-Agent); answers the time
//   /futgwapi/api/market/v1/contract/getMainContractList    DrabeTia.Page MainContractClass (https): each domestic futures variety's main contract
//   /futgwapi/api/data/quote_tab/v1/config?type=domestic    DrabeTia.Page MainContractClass (https): the domestic futures varieties in tabs by plate
//   /custom/?reqtype=1|2&userid=&indexid=                   DrabeTia.Glue BlockStockItem: a user group's index (its codes kept; sums of prices)
// Anything else is unknown (404).
using System.Collections.Concurrent;
using System.Text;
using System.Web;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using StandIn.Servers.Quote;

namespace StandIn.Servers.Web
{
    public class WebAnswer
    {
        public string ContentType = "application/json; charset=utf-8";
        public byte[] Body;
    }

    public class WebAnswers
    {
        static readonly Encoding Gbk;
        readonly MarketData _data;
        int _statHits;
        readonly ConcurrentDictionary<string, string> _customIndexes = new();

        static WebAnswers()
        {
            Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
            Gbk = Encoding.GetEncoding(936);
        }

        public WebAnswers(MarketData data) => _data = data;

        /// <summary>The daily-active reports received, by day: the User-Agent of each.</summary>
        public ConcurrentDictionary<int, ConcurrentBag<string>> DayLive { get; } = new();

        public WebAnswer Answer(string method, Uri uri, IDictionary<string, string> headers, byte[] body)
        {
            var path = uri.AbsolutePath.TrimEnd('/');
            var query = HttpUtility.ParseQueryString(uri.Query);
            object json = path switch
            {
                "/proxy/f10/arsenal/finance/stock/index/list" => FinanceList(Find(query["code"])),
                "/proxy/f10/arsenal/finance/stock/index/explain" => FinanceExplain(Find(query["code"])),
                "/java-extended-api/stockanalysis/get_stock_finance_by_code" => CoreInterpretation(Find(query["stock_code"])),
                "/api/tradeday/get" => TradeDays(),
                "/api/query" => Picking(query["question"]),
                "/transfer/index/index" when query["app"] == "21" => Gene(Find(query["code"])),
                "/transfer/index/index" when query["app"] == "19" => Recommend(),
                "/q" when query["ts"] != null => Interlocked.Increment(ref _statHits),
                "/operationapi/systemtime" => SystemTime(method, headers),
                "/futgwapi/api/market/v1/contract/getMainContractList" => MainContracts(),
                "/futgwapi/api/data/quote_tab/v1/config" when query["type"] == "domestic" => IndustryTabs(),
                "/custom" => CustomIndex(query),
                _ when path.StartsWith("/api/stockph/simple/f10/") => SimpleF10(Find(path.Substring(path.LastIndexOf('/') + 1))),
                _ when path.StartsWith("/app/fixed/v1/operation/") => News(null),
                _ when path.StartsWith("/pc/timeline/v1/base/") => News(path.Split('/').ElementAtOrDefault(7)),
                _ when path.StartsWith("/stockrecommend/company/highlight/stock/") => Highlight(path.Split('/')),
                _ => null,
            };
            if (json == null)
                return null;
            var text = json as string ?? JsonConvert.SerializeObject(json);
            return path == "/transfer/index/index"
                ? new WebAnswer { ContentType = "application/json; charset=gbk", Body = Gbk.GetBytes(text) }
                : new WebAnswer { Body = Encoding.UTF8.GetBytes(text) };
        }

        /// <summary>The security of a bare code, a stock before an index of the same code.</summary>
        Stock Find(string code) => _data.Stocks.Where(s => s.Code == code).OrderBy(s => s.IsIndex).FirstOrDefault();

        static object Missing(string code) => new { status_code = -1, status_msg = "未知证券 " + code, code = -1, err_code = -1, data = (object)null };

        static double Roe(Stock s) => s.Bps > 0 ? s.Eps / s.Bps * 100 : 0;

        object FinanceList(Stock s) => s == null ? Missing(null) : new
        {
            status_code = 0,
            status_msg = "",
            data = new
            {
                index_list = new[]
                {
                    new { index_name = "每股收益", value = s.Eps.ToString("F2") },
                    new { index_name = "每股净资产", value = s.Bps.ToString("F2") },
                    new { index_name = "净资产收益率", value = Roe(s).ToString("F2") },
                },
            },
        };

        object FinanceExplain(Stock s) => s == null ? Missing(null) : new
        {
            status_code = 0,
            status_msg = "",
            data = new[]
            {
                new { index_name = "每股收益", index_explain = $"<p>归母净利润 ÷ 总股本：{s.Eps * s.Shares / 1e8:F2}亿 ÷ {s.Shares / 1e8:F2}亿股 = {s.Eps:F2}元</p>" },
                new { index_name = "每股净资产", index_explain = $"<p>归母净资产 ÷ 总股本：{s.Bps * s.Shares / 1e8:F2}亿 ÷ {s.Shares / 1e8:F2}亿股 = {s.Bps:F2}元</p>" },
                new { index_name = "净资产收益率", index_explain = $"<p>每股收益 ÷ 每股净资产：{s.Eps:F2} ÷ {s.Bps:F2} = {Roe(s):F2}%</p>" },
            },
        };

        /// <summary>Highlights and risks from the return on equity, the valuation and the trend of the bars.</summary>
        object CoreInterpretation(Stock s)
        {
            if (s == null)
                return Missing(null);
            var pe = s.Eps > 0 ? s.Latest / s.Eps : double.NaN;
            var change = (s.Bars[^1][4] - s.Bars[0][4]) / s.Bars[0][4] * 100;
            object Item(string module, bool good, string value) => new { module, properties = good ? "财务亮点" : "风险提示", value };
            return new
            {
                code = 0,
                msg = "",
                data = new[]
                {
                    Item("盈利能力", Roe(s) >= 10, $"净资产收益率{Roe(s):F2}%，{(Roe(s) >= 10 ? "不低于" : "低于")}10%"),
                    Item("估值", pe is > 0 and <= 30, double.IsNaN(pe) ? "每股收益为负，市盈率无意义" : $"市盈率{pe:F2}倍，{(pe <= 30 ? "不高于" : "高于")}30倍"),
                    Item("走势", change >= 0, $"{MarketData.DateOf((int)s.Bars[0][0]):yyyy/MM/dd}以来{(change >= 0 ? "上涨" : "下跌")}{Math.Abs(change):F2}%"),
                },
            };
        }

        /// <summary>The days the A-share bars trade on, newest first.</summary>
        object TradeDays() => new
        {
            status_code = 0,
            status_msg = "",
            result = _data.Stocks.Where(s => s.Market is "USHA" or "USZA").SelectMany(s => s.Bars.Select(b => (int)b[0]))
                .Distinct().OrderDescending().Select(d => d.ToString()).ToArray(),
        };

        /// <summary>The one question the picking stand-in understands: the stocks listed within N days.</summary>
        object Picking(string question)
        {
            var m = System.Text.RegularExpressions.Regex.Match(question ?? "", @"^上市天数<=(\d+)$");
            if (!m.Success)
                return new { status_code = -1, status_msg = "unknown question", data = Array.Empty<object>() };
            var days = int.Parse(m.Groups[1].Value);
            var fresh = _data.Stocks.Where(s => s.Listed > 0 && (MarketData.DateOf(s.Day) - MarketData.DateOf(s.Listed)).TotalDays < days);
            return new { status_code = 0, status_msg = "", data = fresh.Select(s => new { market = s.Market, code = s.Code, name = s.Name }) };
        }

        /// <summary>Limit-up statistics of the bars: touched, closed at, and closed at without opening at
        /// the limit (natural); the next day after each natural limit-up gives the rates.</summary>
        object Gene(Stock s)
        {
            if (s == null || s.IsIndex)
                return new { err_code = 0, data = Array.Empty<object>() };
            var rate = s.Market == "USTM" ? 0.3 : s.Code.StartsWith("300") || s.Code.StartsWith("688") ? 0.2 : 0.1;
            int hits = 0, ups = 0;
            var natural = new List<int>();
            for (int i = 1; i < s.Bars.Count; i++)
            {
                var limit = Math.Round(s.Bars[i - 1][4] * (1 + rate), s.Decimals);
                if (s.Bars[i][2] >= limit) hits++;
                if (s.Bars[i][4] < limit) continue;
                ups++;
                if (s.Bars[i][1] < limit) natural.Add(i);
            }
            var next = natural.Where(i => i + 1 < s.Bars.Count).Select(i => (Close: s.Bars[i][4], Next: s.Bars[i + 1])).ToList();
            string Rate(Func<(double Close, double[] Next), double> f) => next.Count == 0 ? "0" : (next.Average(f) * 100).ToString("F2");
            var data = new
            {
                id = s.Id.GetHashCode() & 0xffff,
                stock_code = s.Code,
                stock_name = s.Name,
                limitup_times = ups,
                natural_limitup_times = natural.Count,
                hit_times = hits,
                high_probability = Rate(n => n.Next[4] > n.Next[1] ? 1 : 0),
                average_openincome = Rate(n => (n.Next[2] - n.Close) / n.Close),
                nextday_rise_rate = Rate(n => n.Next[4] > n.Close ? 1 : 0),
                avg_rise_rate = Rate(n => (n.Next[4] - n.Close) / n.Close),
                limitup_data = JsonConvert.SerializeObject(natural.Select(i => new
                {
                    date = ((int)s.Bars[i][0]).ToString(),
                    desc = $"涨停收盘{s.Bars[i][4].ToString("F" + s.Decimals)}",
                    reason = s.Industry,
                })),
                created_at = MarketData.DateOf((int)s.Bars[0][0]),
                updated_at = MarketData.DateOf(s.Day),
            };
            return new { err_code = 0, err_msg = "", data };
        }

        /// <summary>Three strategies over the A shares, the top three of each: five-day rise, volume
        /// ratio, lowest positive price-earnings ratio.</summary>
        object Recommend()
        {
            var shares = _data.Stocks.Where(s => s.Market is "USHA" or "USZA").ToList();
            double Rise(Stock s) => s.Latest / s.Bars[^Math.Min(6, s.Bars.Count)][4] - 1;
            object Strategy(int id, string name, IEnumerable<Stock> ranked) => new
            {
                id,
                strategy_name = name,
                stock_info = ranked.Take(3).Select(s => new { stock_code = s.Code, stock_name = s.Name }),
            };
            return new
            {
                err_code = 0,
                data = new[]
                {
                    Strategy(1, "近五日涨幅居前", shares.OrderByDescending(Rise)),
                    Strategy(2, "量比居前", shares.OrderByDescending(s => (double)_data.Value(s, "volume_ratio"))),
                    Strategy(3, "低市盈率", shares.Where(s => s.Eps > 0).OrderBy(s => s.Latest / s.Eps)),
                },
            };
        }

        /// <summary>The highlight of a code under the market id the caller sent: industry, blocks, trend.</summary>
        object Highlight(string[] parts)
        {
            var code = parts[Array.IndexOf(parts, "stock") + 1];
            var market = parts[Array.IndexOf(parts, "market") + 1];
            var s = Find(code);
            if (s == null)
                return Missing(code);
            var blocks = _data.Blocks.Where(b => b["members"] != null && _data.BlockMembers(b).Contains(s)).Select(b => (string)b["name"]);
            var change = (s.Latest / s.Bars[0][4] - 1) * 100;
            var highlight = $"{s.Industry}行业" + (blocks.Any() ? "，" + string.Join("、", blocks) + "成份" : "") + $"，{s.Bars.Count}个交易日{(change >= 0 ? "上涨" : "下跌")}{Math.Abs(change):F2}%";
            return new { code = 0, msg = "", data = new[] { new { stockCode = s.Code, marketCode = market, highlight } } };
        }

        /// <summary>The news of the data file (of one code when given), newest first.</summary>
        object News(string code) => new
        {
            status_code = 0,
            status_msg = "",
            data = _data.News.Where(n => code == null || ((string)n["s"]).EndsWith(code)).OrderByDescending(n => (string)n["time"])
                .Select(n => new { itemId = (string)n["id"], jumpUrl = "", title = (string)n["title"], date = (string)n["time"], tag = _data.ById.GetValueOrDefault((string)n["s"])?.Name ?? "", @abstract = (string)n["summary"] }),
        };

        /// <summary>Business, blocks and region from the data; restricted shares are those not floating;
        /// the last dividend of the data file; no reduction plans.</summary>
        object SimpleF10(Stock s)
        {
            if (s == null)
                return Missing(null);
            object Info(string showname, string info) => new { showname, info, tip = info };
            var blocks = _data.Blocks.Where(b => b["members"] != null && _data.BlockMembers(b).Contains(s)).Select(b => (string)b["name"]);
            var area = s.Market switch { "USHA" or "USHB" => "上海", "USZA" or "USZB" => "深圳", "USTM" => "北京", "UHKM" => "香港", _ => "美国" };
            var restricted = s.Shares - s.Float;
            var div = s.Divs.LastOrDefault();
            return new
            {
                status_code = 0,
                data = new
                {
                    mainproduct = Info("主营业务：", s.Industry),
                    blocks = Info("所属板块：", string.Join("、", blocks)),
                    industry = Info("所属行业：", s.Industry),
                    area = Info("地域：", area),
                    reduceplan = Info("减持计划：", "--"),
                    reducetotal = Info("减持总数：", "--"),
                    newreducedate = Info("最新公告日：", "--"),
                    restricted = Info("限售股份：", restricted > 0 ? $"{restricted / 1e8:F2}亿股" : "--"),
                    restrictedtype = Info("限售类型：", restricted > 0 ? "限售流通股" : "--"),
                    restrictednum = Info("限售数量：", restricted > 0 ? $"{restricted / 1e8:F2}亿股" : "--"),
                    restrictedpercent = Info("占总股本", restricted > 0 ? $"{restricted / s.Shares * 100:F2}%" : "--"),
                    bonus = Info("分红方案：", div == null ? "--" : $"每10股派{div[1] * 10:0.##}元" + (div[2] > 0 ? $"送{div[2] * 10:0.##}股" : "")),
                    bonusdate = Info("除权除息日：", div == null ? "--" : MarketData.DateOf((int)div[0]).ToString("yyyy-MM-dd")),
                },
            };
        }

        /// <summary>The main contract of each variety (the code's letters) of the domestic futures
        /// exchanges: its contract with the largest volume on the last day; a continuous series
        /// (code ending 9999) is no contract.</summary>
        object MainContracts() => new
        {
            code = 0,
            msg = "",
            data = new
            {
                result = _data.Stocks.Where(s => s.Market is "UIFF" or "USFF" or "UDFF" or "UZFF" or "UGFF" && !s.Code.EndsWith("9999"))
                    .GroupBy(s => (s.Market, Variety(s)))
                    .Select(g => g.MaxBy(s => s.Bars[^1][5])).Select(s => new { contractCode = s.Code, market = s.Market }),
            },
        };

        /// <summary>A futures contract's variety: the letters of its code.</summary>
        static string Variety(Stock s) => s.Code.TrimEnd("0123456789".ToCharArray());

        /// <summary>The varieties of the domestic futures exchanges in one tab per plate,
        /// the industry the data gives their contracts; tabs and varieties in the order of the data.</summary>
        object IndustryTabs() => new
        {
            code = 0,
            msg = "",
            data = new
            {
                tab_list = _data.Stocks.Where(s => s.Market is "UIFF" or "USFF" or "UDFF" or "UZFF" or "UGFF" or "UCTF" && s.Industry != "").GroupBy(s => s.Industry)
                    .Select((plate, i) => new
                    {
                        sorts = i + 1,
                        tab_name = plate.Key,
                        group_dimension = "plate",
                        contract_map = new { variety = plate.GroupBy(Variety).Select((v, j) => new { market = v.First().Market, contract = v.Key, sorts = j + 1 }) },
                    }),
            },
        };

        /// <summary>reqtype=1 keeps a group's codes ("USHA(600000,600036);USZA(000001)") under user and index id;
        /// reqtype=2 answers a header line and a value line: the index id (1), its members' sum of previous
        /// closes (6) and of latest prices (10).</summary>
        string CustomIndex(System.Collections.Specialized.NameValueCollection query)
        {
            var key = query["userid"] + "/" + query["indexid"];
            if (query["reqtype"] == "1")
                return _customIndexes[key] = query["codelist"] ?? "";
            if (!_customIndexes.TryGetValue(key, out var codes))
                return "ud-index not found";
            var members = System.Text.RegularExpressions.Regex.Matches(codes, @"(\w+)\(([^)]*)\)")
                .SelectMany(m => m.Groups[2].Value.Split(',').Select(code => _data.ById.GetValueOrDefault(m.Groups[1].Value + code)))
                .Where(s => s != null).ToList();
            return $"1,6,10,\n{query["indexid"]},{members.Sum(s => s.PrevClose)},{members.Sum(s => s.Latest)},\n";
        }

        /// <summary>A daily-active report is kept with its day; any request gets the server time.</summary>
        object SystemTime(string method, IDictionary<string, string> headers)
        {
            if (method == "POST")
                DayLive.GetOrAdd(int.Parse(DateTime.Now.ToString("yyyyMMdd")), _ => new()).Add((headers.TryGetValue("User-Agent", out var agent) ? agent : string.Empty));
            return new { status_code = 0, data = new { systemtime = DateTimeOffset.Now.ToUnixTimeSeconds() } };
        }
    }
}
