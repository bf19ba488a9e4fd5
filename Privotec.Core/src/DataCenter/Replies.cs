/*
 * The reply types callers build from a DataResponseV2: each reads the JSON of one protocol
 * operation (see QuoteProtocol). Realtime rows hold numbers as double and texts as string; the
 * series (candles, trend, trade ticks) hold FieldValues. Times travel as Unix seconds and are
 * read as local times; daily and longer candles carry their date as the number yyyyMMdd.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Privotec.Core.Protocols;

namespace Privotec.Core
{
    public class RealtimeReplyData
    {
        public Dictionary<Security, Dictionary<Field, object>> data { get; } = new();

        public RealtimeReplyData(IEnumerable<DataResponseV2> rsp) : this(rsp, (IEnumerable<QuoteField>)null) { }

        public RealtimeReplyData(DataResponseV2 rsp) : this(new[] { rsp }, (IEnumerable<QuoteField>)null) { }

        public RealtimeReplyData(IEnumerable<DataResponseV2> rsp, IEnumerable<QuoteField> fields) : this(rsp, null, fields, null) { }

        public RealtimeReplyData(IEnumerable<DataResponseV2> rsp, IEnumerable<QuoteField> fields, ConvertTimeArg arg) : this(rsp, null, fields, arg) { }

        public RealtimeReplyData(IEnumerable<DataResponseV2> rsp, Security security, IEnumerable<QuoteField> fields) : this(rsp, new[] { security }, fields, null) { }

        /// <summary>The rows of the replies, merged by security; only those of the securities and fields given, when given.</summary>
        public RealtimeReplyData(IEnumerable<DataResponseV2> rsp, IEnumerable<Security> securities, IEnumerable<QuoteField> fields, ConvertTimeArg arg = null)
        {
            var wanted = securities?.ToHashSet();
            foreach (var response in rsp ?? Enumerable.Empty<DataResponseV2>())
            {
                if (response is null || response.IsBad)
                    continue;
                foreach (var (security, values) in QuoteRows.Read(response.Data, fields))
                    if (wanted is null || wanted.Contains(security))
                    {
                        // Replies that answer other fields of the same security add to its row.
                        if (!data.TryGetValue(security, out var row))
                            data[security] = row = new Dictionary<Field, object>();
                        foreach (var (field, value) in values)
                            row[field] = value;
                        DataPool.Put(security, values);
                    }
            }
        }

        /// <summary>A copy of rows read before.</summary>
        public RealtimeReplyData(Dictionary<Security, Dictionary<Field, object>> rows)
        {
            foreach (var (security, values) in rows ?? new())
                data[security] = new Dictionary<Field, object>(values);
        }

        public Dictionary<Field, object> find_data_by_security(Security security) => security is not null && data.TryGetValue(security, out var values) ? values : null;
    }

    /// <summary>The latest realtime value of each security and field that a reply brought.</summary>
    public static class DataPool
    {
        private static readonly System.Collections.Concurrent.ConcurrentDictionary<(Security, Field), object> values = new();

        internal static void Put(Security security, Dictionary<Field, object> row)
        {
            foreach (var (field, value) in row)
                values[(security, field)] = value;
        }

        /// <summary>The value last seen, or null when no reply brought it.</summary>
        public static object GetValue(Security security, Field field) => values.TryGetValue((security, field), out var value) ? value : null;
    }

    /// <summary>Realtime rows of a request that may have been answered from the cache.</summary>
    public class RealtimeReplyDataWithCache : RealtimeReplyData
    {
        public RealtimeReplyDataWithCache(IEnumerable<DataResponseV2> rsp) : base(rsp) { }

        public RealtimeReplyDataWithCache(IEnumerable<DataResponseV2> rsp, IEnumerable<QuoteField> fields) : base(rsp, fields) { }

        public RealtimeReplyDataWithCache(IEnumerable<DataResponseV2> rsp, IEnumerable<Security> securities, IEnumerable<QuoteField> fields) : base(rsp, securities, fields) { }

        public Dictionary<Security, Dictionary<Field, object>> Data => data;
    }

    /// <summary>The option arguments of the option securities asked for.</summary>
    public class SensitiveParameterReplyData : RealtimeReplyData
    {
        public SensitiveParameterReplyData(DataResponseV2 rsp, IEnumerable<Security> securities, IEnumerable<QuoteField> fields) : base(new[] { rsp }, securities, fields) { }
    }

    /// <summary>Rows of the statistics requests (V3), by security.</summary>
    public class RealtimeReplyDataV3
    {
        public Dictionary<Security, Dictionary<Field, object>> data { get; } = new();

        public RealtimeReplyDataV3(DataResponseV3 rsp) : this(new[] { rsp }) { }

        public RealtimeReplyDataV3(IEnumerable<DataResponseV3> rsp)
        {
            foreach (var response in rsp ?? Enumerable.Empty<DataResponseV3>())
                if (response is not null && !response.IsBad)
                    foreach (var (security, values) in QuoteRows.Read(response.Data))
                        data[security] = values;
        }
    }

    /// <summary>Columns of the stock-picking service by security, each under its IwencaiField:
    /// {"columns":[{text,index,timestamp}],"rows":[{"s":security,"f":{"column position":value}}]}.</summary>
    public class WencaiRealtimeReplyData
    {
        public Dictionary<Security, Dictionary<Field, FieldValue>> data { get; } = new();

        public WencaiRealtimeReplyData(DataResponse rsp)
        {
            if (rsp is null || rsp.IsBad)
                return;
            var columns = (rsp.Data["columns"] as JArray ?? new JArray()).Select(c =>
            {
                var field = IwencaiField.from_ui_text((string)c["text"]);
                field.index = (int?)c["index"] ?? 0;
                field.timestamp = (string)c["timestamp"] ?? string.Empty;
                return field;
            }).ToList();
            foreach (var row in rsp.Data["rows"] as JArray ?? new JArray())
            {
                var security = new Security((string)row["s"]);
                var values = data[security] = new Dictionary<Field, FieldValue>();
                foreach (var (position, value) in row["f"] as JObject ?? new JObject())
                    if (int.TryParse(position, out var i) && i >= 0 && i < columns.Count)
                        values[columns[i]] = QuoteRows.ToFieldValue(value);
            }
        }
    }

    /// <summary>Short-term events, one row each (full_code, time_stamp, unusual_type, …), in reply order.</summary>
    public class WatchAssistDataV3
    {
        public List<Dictionary<Field, object>> data { get; } = new();

        public WatchAssistDataV3(DataResponseV3 rsp)
        {
            if (rsp is null || rsp.IsBad)
                return;
            foreach (var row in rsp.Data["rows"] as JArray ?? new JArray())
            {
                var values = new Dictionary<Field, object> { [QuoteFields.full_code] = (string)row["s"] };
                foreach (var (name, value) in row["f"] as JObject ?? new JObject())
                    if (FieldNames.FieldOf(name) is { } field)
                        values[field] = QuoteRows.ToValue(value);
                data.Add(values);
            }
        }
    }

    /// <summary>The finer industries of a sector.</summary>
    public class DetailIndustryReplyData
    {
        public List<Security> Securities { get; }

        public DetailIndustryReplyData(DataResponseV2 rsp) => Securities = rsp is null || rsp.IsBad ? new List<Security>() : QuoteRows.Securities(rsp.Data);
    }

    /// <summary>The text of a file of the information server.</summary>
    public class InfoServerFileReplyData
    {
        public string data { get; }

        public InfoServerFileReplyData(DataResponseV2 rsp) => data = rsp is null || rsp.IsBad ? string.Empty : (string)rsp.Data["text"] ?? string.Empty;
    }

    /// <summary>The changed fields of a realtime push, by security; each row names its security under full_code.</summary>
    public class GenericSubscribePushData
    {
        public Dictionary<Security, Dictionary<Field, object>> data { get; }

        public GenericSubscribePushData(DataResponseV2 rsp, IEnumerable<QuoteField> fields)
        {
            data = rsp is null || rsp.IsBad ? new() : QuoteRows.Read(rsp.Data, fields);
            foreach (var (security, values) in data)
                values[QuoteFields.full_code] = security;
        }

        public List<Security> GetSecurities() => data.Keys.ToList();

        public Dictionary<Field, object> find_data_by_security(Security security) => security is not null && data.TryGetValue(security, out var values) ? values : null;
    }

    /// <summary>A page of a sorted list: its securities in order, their rows, and the length of the whole list.</summary>
    public class SortedCollectionReplyData
    {
        public List<Security> securities { get; } = new();
        public int total { get; set; }
        public Dictionary<Security, Dictionary<Field, object>> data { get; } = new();

        public SortedCollectionReplyData(DataResponseV2 rsp) : this(new[] { rsp }, null) { }

        public SortedCollectionReplyData(DataResponseV2 rsp, SortArgs args) : this(new[] { rsp }, args) { }

        public SortedCollectionReplyData(IEnumerable<DataResponseV2> rsp, SortArgs args)
        {
            foreach (var response in rsp ?? Enumerable.Empty<DataResponseV2>())
            {
                if (response is null || response.IsBad)
                    continue;
                securities.AddRange(QuoteRows.Securities(response.Data));
                foreach (var (security, values) in QuoteRows.Read(response.Data))
                    data[security] = values;
                total += (int?)response.Data["total"] ?? 0;
            }
        }

        public SortedCollectionReplyData(List<Security> securities, int total)
        {
            this.securities = securities ?? new List<Security>();
            this.total = total;
        }
    }

    /// <summary>The securities of a market list, those of one exchange when its old id is given.</summary>
    public class MarketListReplyData
    {
        public List<Security> securities { get; }
        public int total_count { get; }

        public MarketListReplyData(DataResponseV2 rsp, int exchangeId = 0, int begin = 0, int count = 0)
        {
            var all = rsp is null || rsp.IsBad ? new List<Security>() : QuoteRows.Securities(rsp.Data);
            if (exchangeId != 0)
                all = all.Where(s => s.Market.Info.OldID == exchangeId || s.Market.ParentOldId == exchangeId).ToList();
            total_count = exchangeId != 0 || rsp is null || rsp.IsBad ? all.Count : (int?)rsp.Data["total"] ?? all.Count;
            securities = all.Skip(begin).Take(count > 0 ? count : int.MaxValue).ToList();
        }
    }

    public class CodeListItem
    {
        public CodeListItem() { }

        public CodeListItem(string market_str, string code, string name, string code_display)
        {
            this.market_str = market_str;
            this.code = code;
            this.name = name;
            this.code_display = code_display;
        }

        private readonly string _codeDisplay;
        public string code { get; init; }
        public string name { get; init; }
        public string market_str { get; init; }
        public string code_display { get => _codeDisplay ?? code; init => _codeDisplay = value; }
        /// <summary>The market's display name, e.g. 上证A股 for USHA.</summary>
        public string market_display => Market.Parse(market_str).Info.Name;
        public Security security => new Security(market_str, code);
    }

    /// <summary>The matches of a search by code or name.</summary>
    public class CodeListReplyData
    {
        public List<CodeListItem> data { get; } = new();

        public CodeListReplyData(DataResponseV2 rsp)
        {
            if (rsp is null || rsp.IsBad)
                return;
            foreach (var (security, values) in QuoteRows.Read(rsp.Data))
                data.Add(new CodeListItem
                {
                    code = security.Code.ToString(),
                    market_str = security.Market.ToString(),
                    name = values.TryGetValue(QuoteFields.security_name, out var name) ? name as string : string.Empty,
                });
        }
    }

    /// <summary>The securities a fuzzy code search found.</summary>
    public class SearchLikeSecurityReplyData
    {
        public List<Security> securities { get; }

        public SearchLikeSecurityReplyData(DataResponseV2 rsp) => securities = rsp is null || rsp.IsBad ? new List<Security>() : QuoteRows.Securities(rsp.Data);
    }

    public class CandleReplyDataV2
    {
        public Period period { get; }
        /// <summary>One row a candle, oldest first.</summary>
        public List<Dictionary<Field, FieldValue>> data { get; } = new();

        public CandleReplyDataV2(IEnumerable<DataResponseV2> rsp, Period period, ConvertTimeArg arg = null)
        {
            this.period = period;
            foreach (var response in rsp ?? Enumerable.Empty<DataResponseV2>())
                if (response is not null && !response.IsBad)
                    data.AddRange(QuoteRows.Series(response.Data));
        }
    }

    public class TrendReplyDataItem
    {
        public DateTime date_time { get; set; }
        public Dictionary<QuoteField, FieldValue> field_values { get; set; } = new();
    }

    /// <summary>The intraday points of a security (a request, or the new points of a push); their
    /// times are the market's, or those of the zone a ConvertTimeArg names.</summary>
    public class TrendReplyData
    {
        public Security security { get; }
        public List<TrendReplyDataItem> data { get; } = new();
        /// <summary>What the reply says besides the points: the security, under full_code; callers
        /// add or set the day's base values (prev_close, pre_settlement).</summary>
        public Dictionary<Field, FieldValue> data_ex { get; set; } = new();
        /// <summary>Set by a caller whose request went out of date while it waited.</summary>
        public bool Donthandle { get; set; }

        public TrendReplyData(DataResponseV2 rsp, ConvertTimeArg arg = null) : this(new[] { rsp }, arg) { }

        public TrendReplyData(IEnumerable<DataResponseV2> rsp, ConvertTimeArg arg = null)
        {
            foreach (var response in rsp ?? Enumerable.Empty<DataResponseV2>())
            {
                if (response is null || response.IsBad)
                    continue;
                security = new Security((string)response.Data["s"]);
                data_ex[QuoteFields.full_code] = new FieldValue(security.ToString());
                data.AddRange(Timed(response.Data).Select(p => new TrendReplyDataItem { date_time = p.time.AddHours(arg?.Hours ?? 0), field_values = p.values.ToDictionary(v => (QuoteField)v.Key, v => v.Value) }));
            }
        }

        public bool IsBad() => security is null || security.IsBad();

        internal static IEnumerable<(DateTime time, Dictionary<Field, FieldValue> values)> Timed(JToken data)
        {
            var rows = (data["rows"] as JArray) ?? new JArray();
            var series = QuoteRows.Series(data);
            for (var i = 0; i < series.Count; i++)
                yield return (DateTimeOffset.FromUnixTimeSeconds((long?)rows[i]["t"] ?? 0).LocalDateTime, series[i]);
        }
    }

    public class TradeHistoryReplyDataItem
    {
        public DateTime date_time { get; set; }
        public Dictionary<Field, FieldValue> values { get; set; } = new();
    }

    /// <summary>Trade ticks, oldest first.</summary>
    public class TradeHistoryReplyData
    {
        public Security security { get; }
        public List<TradeHistoryReplyDataItem> data { get; } = new();

        public TradeHistoryReplyData(DataResponseV2 rsp, bool isAddPreIfHistory = true)
        {
            if (rsp is null || rsp.IsBad)
                return;
            security = new Security((string)rsp.Data["s"]);
            data.AddRange(TrendReplyData.Timed(rsp.Data).Select(p => new TradeHistoryReplyDataItem { date_time = p.time, values = p.values }));
        }

        public bool IsBad() => security is null || security.IsBad();
    }

    public class InfoReplyDataItem
    {
        public string id { get; init; }
        public string title { get; init; }
        public string summary { get; init; }
        public string url { get; init; }
        public DateTime time { get; init; }
        public DateTime ctime { get; init; }
    }

    /// <summary>A news list: from an info reply, or from the JSON text of a news feed ({"data":[...]} or [...]).</summary>
    public class InfoReplyData
    {
        public List<InfoReplyDataItem> data { get; } = new();

        public InfoReplyData(DataResponseV2 rsp)
        {
            if (rsp is not null && !rsp.IsBad)
                Read(rsp.Data["rows"]);
        }

        public InfoReplyData(string json)
        {
            try
            {
                var token = JToken.Parse(json ?? "[]");
                Read(token is JObject o ? o["data"] ?? o["rows"] : token);
            }
            catch (Newtonsoft.Json.JsonException e)
            {
                Logger.Warning($"InfoReplyData: {e.Message}");
            }
        }

        private void Read(JToken rows)
        {
            foreach (var row in rows as JArray ?? new JArray())
                data.Add(new InfoReplyDataItem
                {
                    id = (string)row["id"],
                    title = (string)row["title"] ?? string.Empty,
                    summary = (string)row["summary"] ?? string.Empty,
                    url = (string)row["url"] ?? string.Empty,
                    time = (DateTime?)row["time"] ?? DateTime.MinValue,
                    ctime = (DateTime?)row["ctime"] ?? (DateTime?)row["time"] ?? DateTime.MinValue,
                });
        }
    }

    /// <summary>Today's time line of a security's market: tradedate (yyyyMMdd), timeindex (the
    /// session bounds, packed minute | hour &lt;&lt; 6 | day &lt;&lt; 11 | month &lt;&lt; 16 | (year - 1900) &lt;&lt; 20,
    /// comma-separated), markettimezone (seconds west of UTC), daylight, auctiontime (hhmm-hhmm) and
    /// newminute (minutes traded so far). AsString gives them as key=value lines.</summary>
    public class TodayTimeInfo : DataResponseV2
    {
        public override string AsString() => Data is JObject values
            ? string.Join("\n", values.Properties().Select(p => $"{p.Name}={(p.Value.Type == JTokenType.String ? (string)p.Value : p.Value.ToString(Formatting.None))}"))
            : string.Empty;
    }

    /// <summary>The industry of securities: AsString gives the reply's text, a line "security,industry name,industry security" each.</summary>
    public class IndustryNameReply : DataResponseV2
    {
        public override string AsString() => (string)Data?["text"] ?? string.Empty;
    }
}
