/*
 * Keeps each security's time info of the day (the key=value lines of TodayTimeInfo.AsString) once
 * it is fetched: the session bounds (timeindex, packed minute | hour << 6 | day << 11 |
 * month << 16 | (year - 1900) << 20), the market's zone (seconds west of UTC) and daylight flag,
 * the call auction (hhmm-hhmm) and the new-minute flag. Nothing is stored for a security until
 * SaveData, so GetSession is then empty and the callers fetch it; Clear (after a reconnect) and
 * ClearMarket (a market's new trading day) make them fetch again.
 */
using System.Collections.Concurrent;
using Privotec.Core;
using Privotec.Core.Protocols;

namespace Privotec.Sdk
{
    public class TimeZoneMarketInfoService
    {
        public static TimeZoneMarketInfoService Instance { get; } = new TimeZoneMarketInfoService();

        private readonly ConcurrentDictionary<Security, Dictionary<string, string>> _infos = new();

        /// <summary>Stores the reply's key=value lines for the security; an empty reply stores nothing.</summary>
        public void SaveData(Security security, string data)
        {
            if (Security.IsNullOrBad(security) || string.IsNullOrWhiteSpace(data))
                return;
            var values = new Dictionary<string, string>();
            foreach (var line in data.Split('\n'))
            {
                var at = line.IndexOf('=');
                if (at > 0)
                    values[line.Substring(0, at).Trim()] = line.Substring(at + 1).Trim();
            }
            if (values.Count > 0)
                _infos[security] = values;
        }

        /// <summary>The session bounds in order (open, close, open, close, …) in the market's time; empty when none is stored.</summary>
        public DateTime[] GetSession(Security security)
        {
            var text = Value(security, "timeindex");
            if (string.IsNullOrEmpty(text))
                return Array.Empty<DateTime>();
            return text.Split(',', StringSplitOptions.RemoveEmptyEntries)
                .Select(s => long.TryParse(s, out var v) ? Unpack(v) : (DateTime?)null)
                .Where(t => t.HasValue).Select(t => t.Value).ToArray();
        }

        /// <summary>Whether the market labels a minute by its end (the new-minute flag of the time info).</summary>
        public bool IsNewTime(Security security)
            => int.TryParse(Value(security, "newminute"), out var v) && v != 0;

        /// <summary>The sessions as spans, each bound converted with the argument; null when none is stored.</summary>
        public TradeTimeSpanCollection GetTradeTime(Security security, ConvertTimeArg arg)
        {
            var session = GetSession(security);
            if (session.Length == 0)
                return null;
            var spans = new TradeTimeSpanCollection();
            for (var i = 0; i + 1 < session.Length; i += 2)
                spans.Add(new TradeTimeSpan(Convert(session[i], arg), Convert(session[i + 1], arg)));
            return spans;
        }

        /// <summary>The call auction of the trade date, in the market's time or, when convert is set, in
        /// this machine's; null when the market has none or nothing is stored.</summary>
        public TradeTimeSpan GetAuctionTimeSpan(Security security, bool convert)
        {
            var bounds = (Value(security, "auctiontime") ?? string.Empty).Split('-');
            var session = GetSession(security);
            if (bounds.Length != 2 || session.Length == 0 || !int.TryParse(bounds[0], out var start) || !int.TryParse(bounds[1], out var stop))
                return null;
            var day = session[0].Date;
            var arg = convert ? new ConvertTimeArg
            {
                TimeZone = int.TryParse(Value(security, "markettimezone"), out var zone) ? zone : 0,
                IsDayLight = Value(security, "daylight") == "1",
                TimeZoneConvert = -(int)TimeZoneInfo.Local.BaseUtcOffset.TotalSeconds,
                IsDayLightConvert = TimeZoneInfo.Local.IsDaylightSavingTime(DateTime.Now),
            } : null;
            return new TradeTimeSpan(Convert(day.AddHours(start / 100).AddMinutes(start % 100), arg), Convert(day.AddHours(stop / 100).AddMinutes(stop % 100), arg));
        }

        public void Clear() => _infos.Clear();

        /// <summary>Forgets the time info of the market's securities.</summary>
        public void ClearMarket(Market market)
        {
            foreach (var security in _infos.Keys.Where(s => s.Market.Equals(market)))
                _infos.TryRemove(security, out _);
        }

        private string Value(Security security, string key)
            => !Security.IsNullOrBad(security) && _infos.TryGetValue(security, out var values) && values.TryGetValue(key, out var value) ? value : null;

        private static DateTime Convert(DateTime time, ConvertTimeArg arg)
        {
            if (arg is null)
                return time;
            arg.Time = time;
            return PrivotecHelper.TimeToOtherDateTime(arg);
        }

        private static DateTime Unpack(long v)
            => new((int)((v >> 20) & 0xFF) + 1900, (int)((v >> 16) & 0x0F), (int)((v >> 11) & 0x1F), (int)((v >> 6) & 0x1F), (int)(v & 0x3F), 0);
    }
}
