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

        public static Task<DataResponseV2> RequestMarketSecurityListV2(this DataCenter dc, Market market, int begin = 0, int count = 0, QuoteField sortBy = null,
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
        /// those from the date -start on; end_date "0" is the latest (yyyyMMdd, or yyyyMMddHHmm for minutes).</summary>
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

        public static DataPushJob SubscribeTradeHistoryV2(this DataCenter dc, Security security, IEnumerable<QuoteField> fields, string tier = "")
            => dc.Subscribe("trade", new JObject { ["securities"] = Securities(new[] { security }), ["fields"] = FieldNames.ToJson(fields) }, tier);

        /// <summary>Today's trading sessions of the security's market, as JSON.</summary>
        public static Task<DataResponseV2> RequestTodayTimeInfoV2(this DataCenter dc, Security security)
            => V2(dc, "timeinfo", new JObject { ["security"] = security?.ToString() });

        // Information

        public static Task<DataResponseV2> RequestSecurityInfoListV2(this DataCenter dc, Security security, InfoType type, DateTime? afterTime = null)
            => V2(dc, "info", new JObject { ["security"] = security?.ToString(), ["type"] = type.ToString(), ["after"] = afterTime?.ToString("yyyy-MM-dd HH:mm:ss") });

        /// <summary>The industry of each security, as rows with its industry field.</summary>
        public static Task<DataResponseV2> RequestBelongIndustryNameV2(this DataCenter dc, IEnumerable<Security> securities, string tier = "")
            => V2(dc, "realtime", new JObject { ["securities"] = Securities(securities), ["fields"] = FieldNames.ToJson(new[] { QuoteFields.industry }) }, tier);

        public static Task<DataResponseV2> RequestIndustryNameV2(this DataCenter dc, IEnumerable<Security> securities) => dc.RequestBelongIndustryNameV2(securities);
    }
}
