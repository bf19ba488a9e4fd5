/*
 * Computes summary statistics over a slice of intraday trend points or candlesticks, and fetches
 * comparison percentages for a related market index, the security's industry and its turnover
 * rate. ParseTrendBaseData and ParseKLineBaseData make no requests: they read the inclusive range
 * [start, end] of a list the caller passes in and fill an IntervalDataBase or IntervalDataKLine.
 * Each async helper awaits a DataCenter request, parses the reply, and returns a percentage, or
 * NaN when the needed values are absent. The industry helpers first pull an industry security out
 * of a comma-separated reply and then hand it to the matching main-compare method.
 * get_end_time_by_period encodes a DateTime as the time argument for candle requests.
 */
using DrabeTia.Glue;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Privotec.Core;
using Privotec.Core.Extension;
using Privotec.Core.Protocols;
using System.Linq;

namespace DrabeTia.Page.Strategy
{
    public static class IntervalStatisticsTool
    {
        /// <summary>
        /// Expects 0 &lt;= start &lt;= end &lt; datas.Count. Nothing checks the bounds, so indices
        /// outside that range throw.
        /// </summary>
        public static IntervalDataBase ParseTrendBaseData(List<SecurityPointData> datas, int start, int end)
        {
            IntervalDataBase intervalData = new IntervalDataBase()
            {
                Count = end - start + 1,
                StartTime = datas[start].TradingTime,
                EndTime = datas[end].TradingTime,
                StartPrice = datas[start].TradingLatest,
                EndPrice = datas[end].TradingLatest,
            };
            intervalData.RiseAmount = intervalData.EndPrice - intervalData.StartPrice;
            // For example, a start price of 10 and an end price of 10.5 give RiseAmount 0.5 and
            // RisePercentage 5. A start price of zero or less gives NaN.
            intervalData.RisePercentage = intervalData.StartPrice > 0 ? (intervalData.RiseAmount / intervalData.StartPrice) * 100.0 : double.NaN;

            double endMoney = datas[end].TradingSumAmount;
            double endVolume = datas[end].TradingSumVolume;
            // TradingSumAmount and TradingSumVolume are read as running totals. The interval
            // figure is the total at end minus the total at the point just before start. For
            // example, volume totals of 1000 at start-1 and 1600 at end give Volume 600. When
            // start is 0 there is no earlier point, so the end totals are used as they are.
            if (start == 0)
            {
                intervalData.Volume = endVolume;
                intervalData.Money = endMoney;
                intervalData.Average = endVolume > 0 ? endMoney / endVolume : double.NaN;
            }
            else
            {
                double startMoney = datas[start - 1].TradingSumAmount;
                double startVolume = datas[start - 1].TradingSumVolume;
                intervalData.Volume = endVolume - startVolume;
                intervalData.Money = endMoney - startMoney;
                intervalData.Average = intervalData.Volume > 0 ? intervalData.Money / intervalData.Volume : double.NaN;
            }

            // max starts at 0, so High stays 0 if every price is zero or negative. min starts at
            // NaN, so the first point sets it.
            double max = 0;
            double min = double.NaN;

            for (int i = start; i <= end; i++)
            {
                if (datas[i].TradingLatest > max)
                    max = datas[i].TradingLatest;
                if (double.IsNaN(min) || datas[i].TradingLatest < min)
                    min = datas[i].TradingLatest;
            }
            intervalData.High = max;
            intervalData.Low = min;
            // Amplitude is the high-low range as a percentage of the start price. For example,
            // High 10.8, Low 9.9 and start 10 give 9.
            intervalData.Amolitude = intervalData.StartPrice > 0 ? (intervalData.High - intervalData.Low) / intervalData.StartPrice * 100 : double.NaN;

            return intervalData;
        }

        /// <summary>
        /// Has the same index preconditions as ParseTrendBaseData. Here volume and money are summed
        /// candle by candle rather than taken as a difference of running totals, and NaN candle
        /// values are skipped.
        /// </summary>
        public static IntervalDataKLine ParseKLineBaseData(List<SecurityKLineData> datas, int start, int end)
        {
            IntervalDataKLine intervalDataKLine = new IntervalDataKLine()
            {
                Count = end - start + 1,
                StartTime = datas[start].TradingDateTime,
                EndTime = datas[end].TradingDateTime,
                StartPrice = datas[start].TradingPrevClose, //时间段的开盘价默认为第一根k线的pre_clsoe,如PM第一根的recv设为09:45，仍然取09:45的pre_close
                EndPrice = datas[end].TradingClose //时间段的收盘价默认为最后一根k线的close)
            };
            double min = double.NaN;
            double max = 0;
            int rise = 0;
            int fall = 0;
            int noChange = 0;
            double bargainValue = 0;
            double tradingValue = 0;
            for (int i = start; i <= end; i++)
            {
                SecurityKLineData cs = datas[i];
                // Each candle is counted as rising, falling or unchanged by comparing its open
                // with its close. double.Equals treats NaN as equal to NaN, so a candle whose open
                // and close are both NaN counts as unchanged.
                if (cs.TradingOpen.Equals(cs.TradingClose))
                {
                    noChange++;
                }
                else if (cs.TradingOpen < cs.TradingClose)
                {
                    rise++;
                }
                else
                {
                    fall++;
                }
                // The low is the smallest candle low and the high the largest candle high. As in
                // the trend version, the high starts from 0.
                min = double.IsNaN(min) ? cs.TradingLow : Math.Min(cs.TradingLow, min);
                max = Math.Max(max, cs.TradingHigh);
                if (!double.IsNaN(cs.TradingVolumeAmount))
                    bargainValue += cs.TradingVolumeAmount;
                if (!double.IsNaN(cs.TradingVolume))
                    tradingValue += cs.TradingVolume;
            }
            intervalDataKLine.High = max;
            intervalDataKLine.Low = min;
            intervalDataKLine.RiseCount = rise;
            intervalDataKLine.FallCount = fall;
            intervalDataKLine.NoChangeCount = noChange;
            intervalDataKLine.Amolitude = intervalDataKLine.StartPrice > 0 ? (intervalDataKLine.High - intervalDataKLine.Low) / intervalDataKLine.StartPrice * 100 : double.NaN;
            // The summed volume is multiplied by 100, and the average is divided by 100, so
            // Average always equals Money / Volume. For example, a volume sum of 50 and money of
            // 5000 give Volume 5000 and Average 1.
            intervalDataKLine.Volume = tradingValue * 100;
            intervalDataKLine.Money = bargainValue;
            intervalDataKLine.Average = tradingValue > 0 ? (bargainValue / tradingValue) / 100 : double.NaN;
            intervalDataKLine.RiseAmount = intervalDataKLine.EndPrice - intervalDataKLine.StartPrice;
            intervalDataKLine.RisePercentage = intervalDataKLine.StartPrice > 0 ? (intervalDataKLine.RiseAmount / intervalDataKLine.StartPrice) * 100.0 : double.NaN;
            // PreTime is the time of the candle just before start. When start is 0 there is no
            // such candle, so it is the first candle's own time.
            if (start == 0)
                intervalDataKLine.PreTime = datas[0].TradingDateTime;
            else
                intervalDataKLine.PreTime = datas[start - 1].TradingDateTime;

            return intervalDataKLine;
        }
        /// <summary>
        /// 获取沪深板块和沪深大盘的涨跌幅
        /// </summary>
        /// <returns></returns>
        public static async Task<double> GetMainCompareData(Security security, DateTime start, DateTime end, bool isReleated = false)
        {
            // When isReleated is false the related market security is requested, and when it is
            // true the given security itself is requested. Only the latest field is asked for.
            var trendRsp = await DataCenter.Current.RequestTrendV2(isReleated ? security : security.GetReleatedMarketSecurity(), "0", new List<QuoteField>() { QuoteFields.latest });
            TrendReplyData data = await Task.Run(() => new TrendReplyData(trendRsp, null));
            double startVale = double.NaN;
            double endVale = double.NaN;
            if (data.data != null)
            {
                // Only points whose timestamp exactly equals start or end are used. If several
                // match, the last one wins. Because of the else-if, when start equals end only
                // startVale is set, so the result is NaN.
                foreach (var item in data.data)
                {
                    if (item.date_time.Equals(start) && item.field_values.ContainsKey(QuoteFields.latest))
                        startVale = item.field_values[QuoteFields.latest].ValueAsDouble();
                    else if (item.date_time.Equals(end) && item.field_values.ContainsKey(QuoteFields.latest))
                        endVale = item.field_values[QuoteFields.latest].ValueAsDouble();
                }
            }

            double percentage = double.NaN;
            // For example, 3000 at start and 3030 at end give 1.
            if (!double.IsNaN(startVale) && !double.IsNaN(endVale) && startVale > 0)
                percentage = (endVale - startVale) / startVale * 100;
            return percentage;
        }

        public static async Task<double> GetIndustyCompare(Security security, DateTime start, DateTime end)
        {
            double per = double.NaN;
            // The reply is turned into a string, stripped of newlines and split on commas. The
            // third element is parsed as the industry security. With fewer than three elements, or
            // a bad security, the result stays NaN.
            var validatestr = (await DataCenter.Current.RequestIndustryNameV2(new List<Security>() { security })).AsString();
            string[] strings = validatestr.Replace("\n", "").Split(',');

            if (strings.Length > 2)
            {
                Security industrySecurity = Security.FromString(strings[2]);
                if (!Security.IsNullOrBad(industrySecurity))
                    per = await GetMainCompareData(industrySecurity, start, end, true);
            }

            return per;
        }

        public static async Task<double> GetMainCompareDataKLine(Security security, Period period, DateTime pretime, DateTime endTime, bool isReleated = true)
        {
            double per = double.NaN;
            // pretime is encoded in the period's format, parsed as an integer and negated before
            // it is used as the start argument. If parsing fails, _start_time is 0.
            _ = Int32.TryParse(get_end_time_by_period(pretime, period), out int _start_time);
            _start_time = -_start_time;
            // The flag has the opposite sense from GetMainCompareData: here true requests the
            // related market security. Candles are requested unadjusted, and only the close field
            // is asked for.
            var temp = await DataCenter.Current.RequestCandleV2(isReleated ? security.GetReleatedMarketSecurity() : security, period, _start_time,
                get_end_time_by_period(endTime, period), new List<QuoteField>() { QuoteFields.close }, new RightArgs() { Status = RightStatus.None });
            CandleReplyDataV2 ck = await Task<CandleReplyDataV2>.Run(() => new CandleReplyDataV2(temp, period));
            double startPrice = double.NaN;
            double endPrice = double.NaN;
            // Needs more than two candles. It compares the close of the first candle with the
            // close of the last. An exception while reading a close is logged, and the prices stay
            // NaN.
            if (ck.data.Count > 2)
            {
                try
                {
                    startPrice = ck.data[0][QuoteFields.close].ValueAsDouble();
                    endPrice = ck.data[ck.data.Count - 1][QuoteFields.close].ValueAsDouble();
                }
                catch (Exception ex)
                {
                    Logger.Warning(ex.Message, true);
                }
            }

            if (!double.IsNaN(startPrice) && !double.IsNaN(endPrice) && startPrice > 0)
                per = (endPrice - startPrice) / startPrice * 100;
            return per;
        }
        /// <summary>
        /// Works like GetIndustyCompare, but compares candle closes. It passes isReleated false so
        /// the resolved industry security is requested directly.
        /// </summary>
        public static async Task<double> GetIndustyCompareKLine(Security security, Period period, DateTime pretime, DateTime endTime)
        {
            double per = double.NaN;
            var validatestr = (await DataCenter.Current.RequestIndustryNameV2(new List<Security>() { security })).AsString();
            string[] strings = validatestr.Replace("\n", "").Split(',');

            if (strings.Length > 2)
            {
                Security industrySecurity = Security.FromString(strings[2]);
                if (!Security.IsNullOrBad(industrySecurity))
                    per = await GetMainCompareDataKLine(industrySecurity, period, pretime, endTime, isReleated: false);
            }

            return per;
        }

        /// <summary>
        /// Turnover is volume * 100 divided by outstanding shares, taken from the first reply entry
        /// that has a usable outstanding_shares value. For example, volume 2000 and 1,000,000
        /// shares give 0.2. With no usable entry the result is NaN.
        /// </summary>
        public static async Task<double> GetChangeRate(Security security, double volume)
        {
            //换手率=成交量/总股本.
            double changeRate = double.NaN;
            RealtimeReplyData data = new RealtimeReplyData(await DataCenter.Current.RequestRealtimeV2(security, new List<QuoteField>() { QuoteFields.latest, QuoteFields.outstanding_shares }), null);
            if (data.data != null && data.data.Count > 0)
            {
                foreach (var item in data.data)
                {
                    if (item.Value.TryGetValue(QuoteFields.outstanding_shares, out object outstandShares) && !outstandShares.IsBad())
                    {
                        changeRate = volume * 100 / outstandShares.ValueAsDouble();
                        break;
                    }
                }
            }
            return changeRate;
        }

        /// <summary>
        /// For the five minute-based periods, the time is packed into bit fields of a long. Minute
        /// goes in bits 0–5, hour in bits 6–10, day in bits 11–15, month in bits 16–19, and year
        /// minus 1900 in bits 20–27. For example, minute 30 and hour 9 contribute 30 + (9 &lt;&lt;
        /// 6) = 606. Every other period is formatted as yyyyMMdd.
        /// </summary>
        static string get_end_time_by_period(DateTime date_time, Period candle_period)
        {
            if (candle_period == Periods.one_min || candle_period == Periods.five_min
                || candle_period == Periods.fifteen_min || candle_period == Periods.thirty_min || candle_period == Periods.sixty_min)
            {
                long num = date_time.Minute & 63;
                num += (date_time.Hour & 31) << 6;
                num += (date_time.Day & 31) << 11;
                num += (date_time.Month & 15) << 16;
                num += ((date_time.Year - 1900) & 255) << 20;
                return num.ToString();
            }
            else
            {
                return date_time.ToString("yyyyMMdd");
            }
        }
    }

    /// <summary>
    /// Holds the result of a Parse method. This code never sets Name.
    /// </summary>
    public class IntervalDataBase
    {
        public string Name { get; set; }
        /// <summary>
        /// TrendData的数量或者KLineData的数量
        /// </summary>
        public int Count { get; set; }
        /// <summary>
        /// 最高价
        /// </summary>
        public double High { get; set; }
        /// <summary>
        /// 最低价
        /// </summary>
        public double Low { get; set; }
        /// <summary>
        /// 起始时间
        /// </summary>
        public DateTime StartTime { get; set; }
        /// <summary>
        /// 结束时间
        /// </summary>
        public DateTime EndTime { get; set; }
        /// <summary>
        /// 起始时刻的最新值
        /// </summary>
        public double StartPrice { get; set; }
        /// <summary>
        /// 结束时刻的最新值
        /// </summary>
        public double EndPrice { get; set; }
        /// <summary>
        /// 涨跌额
        /// </summary>
        public double RiseAmount { get; set; }
        /// <summary>
        /// 涨跌幅
        /// </summary>
        public double RisePercentage { get; set; }
        /// <summary>
        /// 成交额
        /// </summary>
        public double Money { get; set; }
        /// <summary>
        /// 均价
        /// </summary>
        public double Average { get; set; }
        /// <summary>
        ///  振幅
        /// </summary>
        public double Amolitude { get; set; }
        /// <summary>
        /// For trend data this is the difference between running volume totals. For candles it is
        /// the summed candle volume times 100.
        /// </summary>
        public double Volume { get; set; }
    }

    /// <summary>
    /// Adds candle direction counts and the time of the candle before the interval. Only
    /// ParseKLineBaseData fills these.
    /// </summary>
    public class IntervalDataKLine : IntervalDataBase
    {
        /// <summary>
        /// 上涨数
        /// </summary>
        public int RiseCount { get; set; }
        /// <summary>
        /// 下降数
        /// </summary>
        public int FallCount { get; set; }
        /// <summary>
        /// 平盘数
        /// </summary>
        public int NoChangeCount { get; set; }
        /// <summary>
        /// 起始日期前一天的时间
        /// </summary>
        public DateTime PreTime { get; set; }
    }
}
