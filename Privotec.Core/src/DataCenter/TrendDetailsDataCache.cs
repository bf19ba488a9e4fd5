using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Privotec.Core;
using Privotec.Core.Protocols;

namespace Privotec.Sdk
{
    /// <summary>The security and day a history-trend subscription watches.</summary>
    public class TrendDetailsFindKey
    {
        public Security Code { get; set; }
        public DateTime Date { get; set; }
    }

    /// <summary>
    /// The trade ticks of one security on one day, for the history-trend playback: fetched once per
    /// security and day and kept; the panels read the tick in force at a moment of the day, and
    /// subscribers hear of the ticks of their security and day as they arrive.
    /// </summary>
    public class TrendDetailsDataCache
    {
        public static readonly TrendDetailsDataCache instance = new TrendDetailsDataCache();

        private static readonly QuoteField[] TickFields =
        {
            QuoteFields.latest, QuoteFields.latest_transaction_volume, QuoteFields.average_price, QuoteFields.prev_close,
            QuoteFields.bid_price_1, QuoteFields.bid_count_1, QuoteFields.ask_price_1, QuoteFields.ask_count_1,
        };

        private readonly ConcurrentDictionary<(Security, DateTime), TradeHistoryReplyData> _data = new();
        private readonly ConcurrentDictionary<(Security, DateTime), double> _prevClose = new();
        private readonly ConcurrentDictionary<Guid, (TrendDetailsFindKey key, Action<Security, TradeHistoryReplyData> handler)> _subs = new();

        /// <summary>The date of the text in the format; an empty text gives today.</summary>
        public static DateTime GetDateTime(Security security, string text, string format)
            => string.IsNullOrEmpty(text) ? DateTime.Today : DateTime.ParseExact(text, format, System.Globalization.CultureInfo.InvariantCulture);

        /// <summary>The ticks of the day if they were fetched, else null.</summary>
        public TradeHistoryReplyData GetData_null(Security security, DateTime date)
            => security is null ? null : _data.TryGetValue((security, date.Date), out var d) ? d : null;

        /// <summary>The ticks of the day up to the time, fetched ones only (empty when none were).</summary>
        public TradeHistoryReplyData GetData(Security security, DateTime time)
        {
            var day = GetData_null(security, time);
            if (day is null)
                return null;
            var upTo = new TradeHistoryReplyData(null);
            upTo.data.AddRange(day.data.Where(t => t.date_time <= time));
            return upTo;
        }

        /// <summary>The fields of the last tick at or before the time; empty when none is.</summary>
        public Dictionary<Field, FieldValue> GetDataItem(Security security, DateTime time, IEnumerable<Field> fields)
        {
            var last = GetData_null(security, time)?.data.LastOrDefault(t => t.date_time <= time);
            var result = new Dictionary<Field, FieldValue>();
            if (last is null)
                return result;
            foreach (var field in fields ?? last.values.Keys)
                result[field] = last.values.TryGetValue(field, out var v) ? v : FieldValue.bad_value;
            return result;
        }

        /// <summary>Fetches the ticks of the day (kept for later reads) and tells its subscribers.</summary>
        public async Task<TradeHistoryReplyData> RequestData(Security security, DateTime date)
        {
            if (Security.IsNullOrBad(security))
                return null;
            if (_data.TryGetValue((security, date.Date), out var cached))
                return cached;
            var rsp = await DataCenter.Current.RequestTradeHistoryV2(security, 0, 0, TickFields);
            var data = new TradeHistoryReplyData(rsp);
            if (data.IsBad())
                return null;
            _data[(security, date.Date)] = data;
            foreach (var (key, handler) in _subs.Values)
                if (key.Code == security && key.Date == date.Date)
                    handler?.Invoke(security, data);
            return data;
        }

        /// <summary>The close of the trading day before the date, from the day candles (NaN when unknown).</summary>
        public double RefreshHistoryPrevClose(Security security, DateTime date)
        {
            if (Security.IsNullOrBad(security))
                return double.NaN;
            if (_prevClose.TryGetValue((security, date.Date), out var known))
                return known;
            var rsp = DataCenter.Current.RequestCandleV2(security, Periods.day, 0, "0", new[] { QuoteFields.date_time, QuoteFields.close }).Result;
            var day = long.Parse(date.ToString("yyyyMMdd"));
            var before = new CandleReplyDataV2(rsp, Periods.day).data
                .LastOrDefault(row => row.TryGetValue(QuoteFields.date_time, out var t) && t.ValueAsInt64() < day);
            var close = before is not null && before.TryGetValue(QuoteFields.close, out var c) ? c.ValueAsDouble() : double.NaN;
            if (!double.IsNaN(close))
                _prevClose[(security, date.Date)] = close;
            return close;
        }

        public Guid SubData(Security security, DateTime date, Action<Security, TradeHistoryReplyData> handler)
        {
            var id = Guid.NewGuid();
            _subs[id] = (new TrendDetailsFindKey { Code = security, Date = date.Date }, handler);
            return id;
        }

        public TrendDetailsFindKey GetSubInfo(Guid id) => _subs.TryGetValue(id, out var sub) ? sub.key : null;

        public void CancelSubData(Guid id) => _subs.TryRemove(id, out _);
    }
}
