/*
 * Computes interval statistics over a selected stretch of intraday points or candlesticks, and
 * compares that stretch with the related market and with the security's industry.
 * ParseTrendBaseData and ParseKLineBaseData work on in-memory lists with inclusive start and end
 * indices. Their results are IntervalDataBase or IntervalDataKLine objects holding price change,
 * range, amplitude, volume, amount and average. The async helpers query DataCenter, return a
 * percentage change, and return NaN whenever data is missing. The industry helpers first resolve
 * an industry security from a comma-separated reply and then reuse the market helpers.
 * get_end_time_by_period builds the time argument for candle requests.
 */
using DrabeTia.Glue;
using DrabeTia.Page.Helpers;
using Privotec.Core;
using Privotec.Core.Extension;
using Privotec.Core.Protocols;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Threading.Tasks;

namespace DrabeTia.Page.Strategy
{
    /// <summary>
    /// 区间统计策略拓展类，用于返回相应的数据显示时间格式
    /// </summary>
    public static class IntervalStatisticsStrategyEx
    {
        /// <summary>
        /// The extended strategy instance is not read. Only the period matters.
        /// </summary>
        public static string GetKLineDateTimeFormat(this IIntervalStatisticsStrategy interval, Period period)
        {
            string format = "yyyy-MM-dd";
            if(period.IsMinute)
            {
                // Minute periods need time of day, because several candles share one date.
                format = "MM-dd HH:mm";
            }

            return format;
        }
    }

    /// <summary>
    /// 区间统计工具类
    /// 该工具提供了基础的数据统计工具，若是部分界面需要特殊的自定义统计需求，应拓展自己的统计类
    /// </summary>
    public static class IntervalStatisticsTool
    {
        /// <summary>
        /// 分时统计
        /// </summary>
        /// <returns></returns>
        public static IntervalDataBase ParseTrendBaseData(List<SecurityPointData> datas, int start, int end)
        {
            // start and end are inclusive indices, and 0 <= start <= end < datas.Count is
            // required. For example, start 3 and end 7 give Count 5.
            IntervalDataBase data = new IntervalDataBase()
            {
                Count = end - start + 1,
                StartTime = datas[start].TradingTime,
                EndTime = datas[end].TradingTime,
                StartPrice = datas[start].TradingLatest,
                EndPrice = datas[end].TradingLatest,
            };

            //涨跌
            data.RiseAmount = data.EndPrice - data.StartPrice;
            // Percentages are scaled by 100. A start price of 10 and an end price of 10.5 give 5.
            // A non-positive start price gives NaN.
            data.RisePercentage = data.StartPrice > 0 ? data.RiseAmount / data.StartPrice * 100 : double.NaN;

            //成交额/量
            double totalMoney = datas[end].TradingSumAmount;
            // Trading sums are cumulative from the first point, so an interval's volume is the end
            // sum minus the sum just before start.
            double totalVolume = datas[end].TradingSumVolume;
            // With start 0 there is no earlier point, so the end totals are used directly.
            if (start == 0)
            {
                data.Volume = totalVolume;
                data.Money = totalMoney;
                data.Average = totalVolume > 0 ? totalMoney / totalVolume : double.NaN;
            }
            else
            {
                double preAmount = datas[start -1].TradingSumAmount;
                double preVolume = datas[start - 1].TradingSumVolume;
                data.Volume = totalVolume - preVolume;
                data.Money = totalMoney - preAmount;
                // Example: sums of 5000 amount and 500 volume before start, and 8000 and 800 at
                // end, give Money 3000, Volume 300 and Average 10.
                data.Average = data.Volume > 0 ? data.Money / data.Volume : double.NaN;
            }

            //最高/低价
            double high = 0.0f;
            // Low starts as NaN and takes the first price. High starts at 0, so if every price in
            // the range is 0 or below, High stays 0.
            double low = double.NaN;
            for(int i = start;i <= end;i++)
            {
                if(datas[i].TradingLatest > high)
                {
                    high = datas[i].TradingLatest;
                }
                if(double.IsNaN(low) || datas[i].TradingLatest < low)
                {
                    low = datas[i].TradingLatest;
                }
            }
            data.High = high;
            data.Low = low;

            //振幅
            data.Amolitude = data.StartPrice > 0 ? (data.High - data.Low) / data.StartPrice * 100 : double.NaN;
            return data;
        }

        /// <summary>
        /// k线统计
        /// </summary>
        /// <returns></returns>
        public static IntervalDataKLine ParseKLineBaseData(List<SecurityKLineData> datas, int start, int end)
        {
            // StartPrice is the previous close of the first bar, so the first bar's own move
            // counts toward the change. EndPrice is the last bar's close.
            IntervalDataKLine data = new IntervalDataKLine()
            {
                Count = end - start + 1,
                StartTime = datas[start].TradingDateTime,
                EndTime = datas[end].TradingDateTime,
                StartPrice = datas[start].TradingPrevClose,
                EndPrice = datas[end].TradingClose,
            };

            //区间最高/最低价
            double low = double.NaN;
            double high = 0;
            //上涨下跌不变家数
            int riseCount = 0;
            int fallCount = 0;
            int noChangedCount = 0;
            //成交额/量
            double totalMoney = 0;
            double totalVolume = 0;

            // Indices are inclusive, as in the intraday version.
            for (int i = start; i <= end; i++)
            {
                SecurityKLineData item = datas[i];
                //上涨下跌不变家数
                if (item.TradingOpen.Equals(item.TradingClose))
                {
                    // A bar is "unchanged" only when open equals close exactly. Close above open
                    // counts as rise, and anything else, including NaN comparisons, counts as
                    // fall.
                    noChangedCount++;
                }
                else if (item.TradingOpen < item.TradingClose)
                {
                    riseCount++;
                }
                else
                {
                    fallCount++;
                }
                //最低价
                low = double.IsNaN(low) ? item.TradingLow : Math.Min(item.TradingLow, low);
                //最高价
                high = Math.Max(high, item.TradingHigh);

                // NaN amounts and volumes are skipped, not allowed to turn the totals into NaN.
                if (!double.IsNaN(item.TradingVolumeAmount))
                    totalMoney += item.TradingVolumeAmount;
                if (!double.IsNaN(item.TradingVolume))
                    totalVolume += item.TradingVolume;
            }
            data.High = high;
            data.Low = low;
            data.RiseCount = riseCount;
            data.FallCount = fallCount;
            data.NoChangeCount = noChangedCount;

            //振幅
            data.Amolitude = data.StartPrice > 0 ? (data.High - data.Low) / data.StartPrice * 100 : double.NaN;
            // Summed bar volume is multiplied by 100, and the average is divided by 100 to match.
            // For example, an amount of 50000 over volume 50 gives Volume 5000 and Average 10.
            data.Volume = totalVolume * 100;
            data.Money = totalMoney;
            data.Average = totalVolume > 0 ? totalMoney / totalVolume / 100 : double.NaN;
            //涨跌额
            data.RiseAmount = data.EndPrice - data.StartPrice;
            //涨跌幅
            data.RisePercentage = data.StartPrice > 0 ? data.RiseAmount / data.StartPrice * 100 : double.NaN;
            //前一个交易时间
            if(start == 0)
            {
                // For the first bar there is no earlier candle, so PreTime falls back to the bar's
                // own time.
                data.PreTime = datas[0].TradingDateTime;
            }
            else
            {
                data.PreTime = datas[start - 1].TradingDateTime;
            }
            return data;
        }

        /// <summary>
        /// 区域综合-大盘涨跌幅分时数据
        /// </summary>
        /// <returns>区间涨跌幅（百分比数值）</returns>
        public static async Task<double> GetMainCompareData(Security security,DateTime start ,DateTime end,bool isReleated = false)
        {
            // With isReleated true, the given security is queried as is. Otherwise its related
            // market security is queried. Only the latest price is requested.
            var trendRspV2 = await DataCenter.Current.RequestTrendV2(isReleated ? security: security.GetReleatedMarketSecurity(), "0", new List<QuoteField> { QuoteFields.latest });
            var trendReplyData = await Task.Run(() => new TrendReplyData(trendRspV2, null));
            double mainStartPrice = double.NaN;
            double mainEndPrice = double.NaN;
            if (trendReplyData.data is not null)
            {
                foreach (var dataItem in trendReplyData.data)
                {
                    // Matching is by exact timestamp equality. Because of the else-if, a point
                    // equal to both start and end only sets the start price.
                    if (dataItem.date_time.Equals(start) && dataItem.field_values.ContainsKey(QuoteFields.latest))
                    {
                        mainStartPrice = dataItem.field_values[QuoteFields.latest].ValueAsDouble();
                    }
                    else if (dataItem.date_time.Equals(end) && dataItem.field_values.ContainsKey(QuoteFields.latest))
                    {
                        mainEndPrice = dataItem.field_values[QuoteFields.latest].ValueAsDouble();
                    }
                }
            }
            double diff = double.NaN;
            if (!double.IsNaN(mainStartPrice) && !double.IsNaN(mainEndPrice) && mainStartPrice > 0)
            {
                // Example: 3000 at start and 3030 at end give 1. Either timestamp missing leaves
                // the result NaN.
                diff = (mainEndPrice - mainStartPrice) / mainStartPrice * 100;
            }
            return diff;
        }

        /// <summary>
        /// 区域综合-行业分时数据
        /// </summary>
        /// <returns>区间涨跌幅（百分比数值）</returns>
        public static async Task<double> GetIndustyCompare(Security security, DateTime start, DateTime end)
        {
            double result = double.NaN;
            var rspV2 = await DataCenter.Current.RequestIndustryNameV2(new List<Security> { security });
            // The industry reply is read as text, newlines are removed and the text is split on
            // commas. The third element is taken as the industry security code.
            string industyInfo = rspV2.AsString();
            industyInfo = industyInfo.Replace("\n", "");
            string[] realInfoArray = industyInfo.Split(',');
            if (realInfoArray.Length > 2)
            {
                Security dustySecurity = Security.FromString(realInfoArray[2]);
                if (!Security.IsNullOrBad(dustySecurity))
                {
                    // isReleated: true makes GetMainCompareData query the industry security
                    // itself, not its related market.
                    result = await GetMainCompareData(dustySecurity, start, end, isReleated: true);
                }
            }
            return result;
        }

        /// <summary>
        /// 区域综合-大盘涨跌幅K线数据
        /// </summary>
        /// <returns>区间涨跌幅（百分比数值）</returns>
        public static async Task<double> GetMainCompareDataKLine(Security security,Period period,DateTime pretime,DateTime endTime, bool isReleated = true)
        {
            double result = double.NaN;
            // pretime is encoded the same way as the end time, parsed to an int and negated before
            // being passed as the third candle argument. A parse failure leaves 0.
            var end = get_end_time_by_period(pretime, period);
            int end_timer;
            int.TryParse(end, out end_timer);
            end_timer = -end_timer;
            // Here isReleated true means the related market security is queried, the reverse of
            // the intraday helper. Closes are forward-adjusted.
            var klineV2 = await DataCenter.Current.RequestCandleV2(isReleated? security.GetReleatedMarketSecurity(): security, period, end_timer, get_end_time_by_period(endTime, period), new List<QuoteField> { QuoteFields.close }, new RightArgs { Status = Privotec.Core.RightStatus.FORWARD_ADJUSTED_RIGHT });
            var replyDataList2 = await Task.Run(() => new CandleReplyDataV2(klineV2, period, null));

            double main_start_price = double.NaN;
            double main_end_price = double.NaN;
            var trend_replied = replyDataList2;
            // At least three candles are required. Start and end are the first and last close in
            // the reply.
            if (trend_replied.data.Count > 2)
            {
                try
                {
                    main_start_price = trend_replied.data[0][QuoteFields.close].ValueAsDouble();
                    main_end_price = trend_replied.data[trend_replied.data.Count - 1][QuoteFields.close].ValueAsDouble();
                }
                catch (Exception e)
                {
                    // A missing close field on either candle is logged, and the result stays NaN.
                    Logger.Warning(e.Message, true);
                }
            }
            if (!double.IsNaN(main_start_price) && !double.IsNaN(main_end_price) && main_start_price > 0)
            {
                result = (main_end_price - main_start_price) / main_start_price * 100;
            }
            return result;
        }

        /// <summary>
        /// 区域综合-行业涨跌幅K线数据
        /// </summary>
        /// <returns>区间涨跌幅（百分比数值）</returns>
        public static async Task<double> GetIndustyCompareKLine(Security security, Period period, DateTime pretime, DateTime endTime)
        {
            double result = double.NaN;

            var rspV2 = await DataCenter.Current.RequestIndustryNameV2(new List<Security> { security });
            string industyInfo = rspV2.AsString();
            industyInfo = industyInfo.Replace("\n", "");
            string[] realInfoArray = industyInfo.Split(',');
            if (realInfoArray.Length > 2)
            {
                Security dustySecurity = Security.FromString(realInfoArray[2]);
                if (!Security.IsNullOrBad(dustySecurity))
                {
                    // isReleated: false makes the candle request use the industry security
                    // directly.
                    result = await GetMainCompareDataKLine(dustySecurity, period,pretime,endTime, isReleated: false);
                }
            }
            return result;
        }

        /// <summary>
        /// 换手率（A股股票和股票交易基金涉及此字段） = 成交量/m_iOutstandingShares*100
        /// </summary>
        /// <param name="security"></param>
        /// <param name="volume"></param>
        /// <returns></returns>
        public static async Task<double> GetChangeRate(Security security,double volume)
        {
            double result = double.NaN;
            var rspV2 = await DataCenter.Current.RequestRealtimeV2(security, new List<QuoteField> { QuoteFields.latest, QuoteFields.outstanding_shares });
            var reply = new RealtimeReplyData(rspV2, null);
            if(reply.data != null && reply.data.Count > 0)
            {
                foreach(var item in reply.data)
                {
                    object capitalField;
                    if(item.Value.TryGetValue(QuoteFields.outstanding_shares,out capitalField) && !FieldValueExtension.IsBad(capitalField.ValueAsDouble()))
                    {
                        // The first reply item with a usable outstanding_shares value decides the
                        // result. For example, volume 5000 with 1,000,000 shares gives 0.5. If no
                        // item has the field, the result stays NaN.
                        result = volume * 100 / capitalField.ValueAsDouble();
                        break;
                    }
                }
            }
            return result;
        }
        /// <summary>
        /// 获取周期对应的end
        /// </summary>
        /// <param name="date_time"></param>
        /// <param name="candle_period"></param>
        /// <returns></returns>
        private static string get_end_time_by_period(DateTime date_time, Period candle_period)
        {
            if (candle_period == Periods.one_min || candle_period == Periods.five_min
             || candle_period == Periods.fifteen_min || candle_period == Periods.thirty_min
             || candle_period == Periods.sixty_min)
            {

                // Minute periods pack the time into one integer: minute in bits 0 to 5, hour in
                // bits 6 to 10, day in bits 11 to 15, month in bits 16 to 19 and year minus 1900
                // in bits 20 to 27. For example, hour 9 and minute 30 add 30 + 9 × 64 = 606 before
                // the date bits.
                long value = date_time.Minute & 0x3F;
                value += (date_time.Hour & 0x1F) << 6;
                value += (date_time.Day & 0x1F) << 11;
                value += (date_time.Month & 0x0F) << 16;
                value += ((date_time.Year - 1900) & 0xFF) << 20;
                return value.ToString();
            }
            else
            {
                // Day and longer periods use the plain yyyyMMdd text, which
                // GetMainCompareDataKLine also parses as an int.
                return date_time.ToString("yyyyMMdd");
            }
        }
    }

    /// <summary>
    /// 分时统计类
    /// </summary>
    public class IntervalDataBase
    {
        /// <summary>
        /// 名称
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// 分时条数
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
        /// 起始价
        /// </summary>
        public double StartPrice { get; set; }

        /// <summary>
        /// 结束价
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
        /// 振幅
        /// </summary>
        public double Amolitude { get; set; }

        /// <summary>
        /// 成交量
        /// </summary>
        public double Volume { get; set; }
    }

    /// <summary>
    /// k线统计类 
    /// </summary>
    public class IntervalDataKLine: IntervalDataBase
    {
        /// <summary>
        /// 上涨家数
        /// </summary>
        public int RiseCount { get; set; }

        /// <summary>
        /// 下跌家数
        /// </summary>
        public int FallCount { get; set; }

        /// <summary>
        /// 不变家数
        /// </summary>
        public int NoChangeCount { get; set; }

        /// <summary>
        /// 前一个K线的时间
        /// </summary>
        public DateTime PreTime { get; set; }
    }
}
