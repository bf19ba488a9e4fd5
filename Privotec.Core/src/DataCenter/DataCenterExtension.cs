/*
 * The quote requests and subscriptions callers make of DataCenter.Current. Each builds the
 * arguments of one protocol operation (see QuoteProtocol) and returns the raw reply; the reply
 * types (RealtimeReplyData, CandleReplyDataV2, ...) read it.
 */
using Newtonsoft.Json.Linq;
using Privotec.Core.Protocols;

namespace Privotec.Core
{
    public static class DataCenterExtension
    {
        private static JArray Securities(IEnumerable<Security> securities)
            => new(securities?.Where(s => !Security.IsNullOrBad(s)).Select(s => s.ToString()).Distinct() ?? Enumerable.Empty<string>());

        private static JObject Sort(SortArgs args) => new()
        {
            ["begin"] = args?.begin ?? 0,
            ["count"] = args?.count ?? 0,
            ["order"] = (int)(args?.order ?? SortOrder.None),
            ["sort_by"] = FieldNames.NameOf(args?.sort_by),
            ["exclude"] = (int)(args?.excludeOption ?? ExcludeOption.None),
            ["exclude_codes"] = new JArray(args?.excludeCodes ?? new List<string>()),
            ["exclude_blocks"] = (int)(args?.excludeBlockIds ?? ExcludeBlockIds.None),
        };

        private static Task<DataResponseV2> V2(DataCenter dc, string op, JObject args, string tier = "", IDataSession session = null)
            => dc.SendAsync<DataResponseV2>(false, op, args, tier, session);

        private static async Task<IEnumerable<DataResponseV2>> Many(Task<DataResponseV2> one) => new[] { await one };

        // Realtime

        public static Task<IEnumerable<DataResponseV2>> RequestRealtimeV2(this DataCenter dc, Security security, IEnumerable<QuoteField> fields, string tier = "", IDataSession session = null)
            => dc.RequestRealtimeV2(new[] { security }, fields, tier, session);

        public static Task<IEnumerable<DataResponseV2>> RequestRealtimeV2(this DataCenter dc, IEnumerable<Security> securities, IEnumerable<QuoteField> fields, string tier = "", IDataSession session = null, string extra = "")
            => Many(V2(dc, "realtime", new JObject { ["securities"] = Securities(securities), ["fields"] = FieldNames.ToJson(fields) }, tier, session));

        /// <summary>The older form that names a request type first.</summary>
        public static Task<IEnumerable<DataResponseV2>> RequestRealtimeV2(this DataCenter dc, int type, IEnumerable<Security> securities, IEnumerable<QuoteField> fields, string tier = "", IDataSession session = null)
            => dc.RequestRealtimeV2(securities, fields, tier, session);

        public static Task<DataResponseV2> RequestRealtimeV2(this DataCenter dc, int type, Market market, IEnumerable<Code> codes, IEnumerable<QuoteField> fields, string tier = "", IDataSession session = null)
            => V2(dc, "realtime", new JObject { ["securities"] = Securities(codes?.Select(c => new Security(market, c))), ["fields"] = FieldNames.ToJson(fields) }, tier, session);

        public static Task<IEnumerable<DataResponseV2>> RequestRealTimeV2WithCache(this DataCenter dc, IEnumerable<Security> securities, IEnumerable<QuoteField> fields, string tier = "")
            => dc.RequestRealtimeV2(securities, fields, tier);

        public static DataPushJob SubscribeRealtimeV2(this DataCenter dc, Security security, IEnumerable<QuoteField> fields, string tier = "")
            => dc.Subscribe("realtime", new JObject { ["securities"] = Securities(new[] { security }), ["fields"] = FieldNames.ToJson(fields) }, tier);

        /// <summary>One job pushes the changes of every security of the list.</summary>
        public static IEnumerable<DataPushJob> SubscribeRealtimeV2(this DataCenter dc, IEnumerable<Security> securities, IEnumerable<QuoteField> fields, string tier = "")
            => new[] { dc.Subscribe("realtime", new JObject { ["securities"] = Securities(securities), ["fields"] = FieldNames.ToJson(fields) }, tier) };

        // Sorted lists

        public static Task<DataResponseV2> RequestSortedCollectionV2(this DataCenter dc, int blockId, SortArgs args, string tier = "", IDataSession session = null)
        {
            var request = Sort(args);
            request["block"] = blockId;
            return V2(dc, "sorted", request, tier, session);
        }

        public static Task<IEnumerable<DataResponseV2>> RequestSortedSecuritiesV2(this DataCenter dc, IEnumerable<Security> securities, SortArgs args, string tier = "", IDataSession session = null)
        {
            var request = Sort(args);
            request["securities"] = Securities(securities);
            return Many(V2(dc, "sorted", request, tier, session));
        }

        public static Task<IEnumerable<DataResponseV2>> RequestIndustrySortedSecuritiesV2(this DataCenter dc, IEnumerable<Security> securities, SortArgs args, string tier = "")
            => dc.RequestSortedSecuritiesV2(securities, args, tier);

        public static Task<DataResponseV2> RequestMarketSecurityListV2(this DataCenter dc, string market, int begin = 0, int count = 0, Field sortBy = null,
            SortOrder order = SortOrder.None, string tier = "", IDataSession session = null)
            => dc.RequestMarketSecurityListV2(Market.Parse(market), begin, count, sortBy, order, tier, session);

        public static Task<DataResponseV2> RequestMarketSecurityListV2(this DataCenter dc, Market market, int begin = 0, int count = 0, Field sortBy = null,
            SortOrder order = SortOrder.None, string tier = "", IDataSession session = null)
        {
            var request = Sort(new SortArgs(begin, count, order, sortBy ?? QuoteFields.full_code));
            request["market"] = market?.ToString();
            return V2(dc, "sorted", request, tier, session);
        }

        /// <summary>The securities that belong with the link security (the members of an index or sector).</summary>
        public static Task<DataResponseV2> RequestRelatedSecuritiesV2(this DataCenter dc, Security linkCode, int begin, int count, QuoteField sortBy, SortOrder order,
            ExcludeOption excludeOption = ExcludeOption.None, List<string> excludeCodes = null, ExcludeBlockIds excludeBlockIds = ExcludeBlockIds.None, string tier = "")
        {
            var request = Sort(new SortArgs(begin, count, order, sortBy ?? QuoteFields.full_code, excludeOption, excludeCodes, excludeBlockIds));
            request["link"] = linkCode?.ToString();
            return V2(dc, "sorted", request, tier);
        }

        // Search

        public static Task<DataResponseV2> RequestQuerySecuritiesV2(this DataCenter dc, string key, string tier = "")
            => V2(dc, "query", new JObject { ["key"] = key ?? string.Empty }, tier);

        public static Task<DataResponseV2> RequestQuerySecuritiesWithMarketV2(this DataCenter dc, string key, string markets, string tier = "")
            => V2(dc, "query", new JObject { ["key"] = key ?? string.Empty, ["markets"] = new JArray((markets ?? string.Empty).Split(',', StringSplitOptions.RemoveEmptyEntries)) }, tier);

        /// <summary>The securities whose code is one of the codes, in any market.</summary>
        public static Task<DataResponseV2> RequestFuzzySecurityV2(this DataCenter dc, IEnumerable<string> codes, string tier = "")
            => V2(dc, "fuzzy", new JObject { ["codes"] = new JArray(codes ?? Enumerable.Empty<string>()) }, tier);

        // Charts

        /// <summary>Candles of the period. start &gt; 0 asks that many candles up to end_date, start &lt; 0
        /// those from the time -start on; end_date "0" is the latest. Times are yyyyMMdd, for minutes
        /// packed as minute | hour &lt;&lt; 6 | day &lt;&lt; 11 | month &lt;&lt; 16 | (year - 1900) &lt;&lt; 20.</summary>
        public static Task<IEnumerable<DataResponseV2>> RequestCandleV2(this DataCenter dc, Security security, Period period, int start = 0, string end_date = "0",
            IEnumerable<QuoteField> fields = null, RightArgs right = null, string tier = "", IDataSession session = null)
            => Many(V2(dc, "candle", new JObject
            {
                ["security"] = security?.ToString(),
                ["period"] = period?.Id() ?? Periods.day.Id(),
                ["start"] = start,
                ["end"] = string.IsNullOrEmpty(end_date) ? "0" : end_date,
                ["fields"] = FieldNames.ToJson(fields),
                ["right"] = (int)(right?.Status ?? RightStatus.None),
            }, tier, session));

        public static Task<IEnumerable<DataResponseV2>> RequestCandleV2(this DataCenter dc, Security security, int period, int start, int end, IEnumerable<QuoteField> fields)
            => dc.RequestCandleV2(security, Periods.All.FirstOrDefault(p => p.Id() == period) ?? new Period(period, string.Empty), start, end.ToString(), fields);

        /// <summary>The intraday trend of the date ("0" today).</summary>
        public static Task<IEnumerable<DataResponseV2>> RequestTrendV2(this DataCenter dc, Security security, string date, IEnumerable<QuoteField> fields, string tier = "", IDataSession session = null)
            => Many(V2(dc, "trend", new JObject { ["security"] = security?.ToString(), ["date"] = date ?? "0", ["fields"] = FieldNames.ToJson(fields) }, tier, session));

        public static DataPushJob SubscribeTrendV2(this DataCenter dc, Security security, IEnumerable<QuoteField> fields) => dc.SubscribeTrendV2(string.Empty, security, fields);

        public static DataPushJob SubscribeTrendV2(this DataCenter dc, string tier, Security security, IEnumerable<QuoteField> fields)
            => dc.Subscribe("trend", new JObject { ["securities"] = Securities(new[] { security }), ["fields"] = FieldNames.ToJson(fields) }, tier);

        /// <summary>Trade ticks up to endTime (hhmmss, 0 the latest), count of them (0 all of the day).</summary>
        public static Task<DataResponseV2> RequestTradeHistoryV2(this DataCenter dc, Security security, long endTime, int count, IEnumerable<QuoteField> fields, string tier = "", bool withPrevious = true)
            => V2(dc, "trade", new JObject { ["security"] = security?.ToString(), ["end"] = endTime, ["count"] = count, ["fields"] = FieldNames.ToJson(fields) }, tier ?? string.Empty);

        /// <summary>Trade ticks up to the time of day of endTime.</summary>
        public static Task<DataResponseV2> RequestTradeHistoryV2(this DataCenter dc, Security security, DateTime endTime, int count, IEnumerable<QuoteField> fields, string tier = "")
            => dc.RequestTradeHistoryV2(security, long.Parse(endTime.ToString("HHmmss")), count, fields, tier);

        public static DataPushJob SubscribeTradeHistoryV2(this DataCenter dc, Security security, IEnumerable<QuoteField> fields, string tier = "")
            => dc.Subscribe("trade", new JObject { ["securities"] = Securities(new[] { security }), ["fields"] = FieldNames.ToJson(fields) }, tier);

        /// <summary>Today's time line of the security's market.</summary>
        public static async Task<TodayTimeInfo> RequestTodayTimeInfoV2(this DataCenter dc, Security security)
        {
            var r = await V2(dc, "timeinfo", new JObject { ["security"] = security?.ToString() });
            return new TodayTimeInfo { InstanceID = r.InstanceID, Status = r.Status, Message = r.Message, Data = r.Data };
        }

        // Information

        public static Task<DataResponseV2> RequestSecurityInfoListV2(this DataCenter dc, Security security, InfoType type, DateTime? afterTime = null)
            => V2(dc, "info", new JObject { ["security"] = security?.ToString(), ["type"] = type.ToString(), ["after"] = afterTime?.ToString("yyyy-MM-dd HH:mm:ss") });

        /// <summary>The industry of each security, as rows with its industry field.</summary>
        public static Task<DataResponseV2> RequestBelongIndustryNameV2(this DataCenter dc, IEnumerable<Security> securities, string tier = "")
            => V2(dc, "realtime", new JObject { ["securities"] = Securities(securities), ["fields"] = FieldNames.ToJson(new[] { QuoteFields.industry }) }, tier);

        /// <summary>The industry of each security as text lines "security,industry name,industry security".</summary>
        public static async Task<DataResponseV2> RequestIndustryNameV2(this DataCenter dc, IEnumerable<Security> securities)
        {
            var r = await V2(dc, "industryname", new JObject { ["securities"] = Securities(securities) });
            return new IndustryNameReply { InstanceID = r.InstanceID, Status = r.Status, Message = r.Message, Data = r.Data };
        }
    
        // Statistics (V3)

        private static Task<DataResponseV3> V3(DataCenter dc, string op, JObject args, string tier = "", IDataSession session = null)
            => dc.SendAsync<DataResponseV3>(true, op, args, tier, session);

        /// <summary>"market(code,code,)" with the market by its id or numeric id; empty codes mean the whole market.</summary>
        private static JArray MarketSpecs(IEnumerable<string> specs) => new((specs ?? Enumerable.Empty<string>()).Select(spec =>
        {
            var open = spec.IndexOf('(');
            var market = open < 0 ? spec : spec.Substring(0, open);
            if (int.TryParse(market, out var oldId))
                market = Market.ParseFromOldID(oldId).ToString();
            return market + (open < 0 ? "()" : spec.Substring(open));
        }));

        /// <summary>The securities of the markets that the selection formula (by its id) picks, as realtime rows.</summary>
        public static Task<DataResponseV3> RequestStatSelectRealtimeV3(this DataCenter dc, IEnumerable<string> markets, string formulaId, string tier = "", IDataSession session = null)
            => V3(dc, "statselect", new JObject { ["markets"] = MarketSpecs(markets), ["formula"] = formulaId }, tier, session);

        /// <summary>Computed statistics fields (limit-up state and type, …) of the securities.</summary>
        public static Task<DataResponseV3> RequestStatscalcRealtimeV3(this DataCenter dc, IEnumerable<Security> securities, IEnumerable<QuoteField> fields, string tier = "")
            => V3(dc, "statscalc", new JObject { ["securities"] = Securities(securities), ["fields"] = FieldNames.ToJson(fields) }, tier);

        /// <summary>The securities of the market specs ordered by a statistics field and paged.</summary>
        public static async Task<IEnumerable<DataResponseV3>> RequestStatssortRealtimeV3(this DataCenter dc, IEnumerable<string> markets, List<string> marketCodes, SortArgs args, string tier = "")
        {
            var request = Sort(args);
            request["markets"] = MarketSpecs(marketCodes ?? markets?.ToList());
            return new[] { await V3(dc, "statssort", request, tier) };
        }

        private static JObject Wencai(IEnumerable<Security> securities, IEnumerable<string> texts, IEnumerable<string> indexes, IEnumerable<string> timestamps)
            => new()
            {
                ["securities"] = Securities(securities),
                ["columns"] = new JArray(texts.Zip(indexes, timestamps ?? texts.Select(_ => string.Empty))
                    .Select(c => new JObject { ["text"] = c.First, ["index"] = int.TryParse(c.Second, out var i) ? i : 0, ["timestamp"] = c.Third ?? string.Empty })),
            };

        /// <summary>Columns of the stock-picking service (by their text, which of that text, and date) for the securities.</summary>
        public static Task<DataResponseV3> RequestWencaiRealtimeV3(this DataCenter dc, IEnumerable<Security> securities, IEnumerable<string> texts, IEnumerable<int> indexes, IEnumerable<string> timestamps, string tier = "")
            => V3(dc, "wencai", Wencai(securities, texts, indexes.Select(i => i.ToString()), timestamps), tier);

        public static Task<DataResponseV2> RequestWencaiRealtime(this DataCenter dc, IEnumerable<Security> securities, IEnumerable<string> texts, IEnumerable<string> indexes, IEnumerable<string> timestamps, string tier = "")
            => V2(dc, "wencai", Wencai(securities, texts, indexes, timestamps), tier);

        /// <summary>The latest short-term events (unusual moves) of a market, newest first: those of the
        /// whole exchange for its index market, else of the codes; only the event ids of config when given;
        /// only those before timeStamp (Unix microseconds, as the events' time_stamp) when given.</summary>
        public static Task<DataResponseV3> RequestShortTermEventsV3Async(this DataCenter dc, Market market, int count, long? timeStamp, IEnumerable<Code> codes, List<string> config, string tier = "", IDataSession session = null)
            => V3(dc, "events", new JObject
            {
                ["market"] = market?.ToString(),
                ["count"] = count,
                ["before"] = timeStamp ?? 0,
                ["codes"] = new JArray(codes?.Select(c => c.ToString()) ?? Enumerable.Empty<string>()),
                ["types"] = new JArray(config ?? new List<string>()),
            }, tier, session);

        /// <summary>Pushes the new short-term events of the exchange of the index market ("add").</summary>
        public static DataPushJob SubscribeShortTermEventsV3(this DataCenter dc, Market market, string action)
            => dc.Subscribe("events", new JObject { ["market"] = market?.ToString(), ["action"] = action, ["securities"] = new JArray() }, v3: true);

        // Finance and fund flow

        /// <summary>The reported values of the finance fields, one row a report date (date_time in Unix seconds), oldest first.</summary>
        public static Task<DataResponseV2> RequestFinanceHistory(this DataCenter dc, Security security, IEnumerable<QuoteField> fields)
            => V2(dc, "finance", new JObject { ["security"] = security?.ToString(), ["fields"] = FieldNames.ToJson(fields) });

        private static async Task<string> Text(Task<DataResponseV2> reply) => await reply is { IsBad: false } r ? r.AsString() : null;

        /// <summary>The main indicators of the latest report of the code, as JSON ({status_code, data{report_data, index_list}}).</summary>
        public static Task<string> RequestFinanceNewestStandard(this DataCenter dc, string code)
            => Text(V2(dc, "finance_standard", new JObject { ["code"] = code }));

        /// <summary>What each main indicator means, as JSON ({status_code, data[{index_name, index_explain}]}).</summary>
        public static Task<string> RequestFinanceNewestStandardInfo(this DataCenter dc, string code)
            => Text(V2(dc, "finance_terms", new JObject { ["code"] = code }));

        /// <summary>Highlights and risks read from the latest reports, as JSON ({code, data[{module, properties, value}]}).</summary>
        public static Task<string> RequestFinanceCoreInterpretation(this DataCenter dc, string code)
            => Text(V2(dc, "finance_core", new JObject { ["code"] = code }));

        /// <summary>Today's money flow by order size, one row with the security's full_code.</summary>
        public static Task<DataResponseV2> RequestMainFundFlow(this DataCenter dc, Security security, IEnumerable<QuoteField> fields)
            => V2(dc, "mainfund", new JObject { ["security"] = security?.ToString(), ["fields"] = FieldNames.ToJson(fields) });

        // Files, industries, options

        /// <summary>A file of the information server, by its path.</summary>
        public static Task<DataResponseV2> RequestInfoServerFileV2(this DataCenter dc, string path)
            => V2(dc, "file", new JObject { ["path"] = path });

        /// <summary>The finer industries within the sector security.</summary>
        public static Task<DataResponseV2> RequestDetailsIndustry(this DataCenter dc, Security security, string tier = "", IDataSession session = null)
            => V2(dc, "industries", new JObject { ["security"] = security?.ToString() }, tier, session);

        /// <summary>The option arguments (sensitivities, …) of the option securities.</summary>
        public static Task<DataResponseV2> RequestOptionArg(this DataCenter dc, IEnumerable<Security> securities, IEnumerable<QuoteField> fields)
            => V2(dc, "realtime", new JObject { ["securities"] = Securities(securities), ["fields"] = FieldNames.ToJson(fields) });

        /// <summary>News feeds served outside the quote servers: the address of each feed type.</summary>
        public static Dictionary<InfoType, string> OtherInfoRoutes { get; } = new();
    }
}
