/*
 * Computes K-line range statistics for a security, adding the average price and the turnover to
 * the parsed figures but making no market or sector comparison. The range is parsed through
 * IntervalStatisticsTool and the rows are listed in a fixed order. The turnover row is then
 * fetched and spliced in before amount. The turnover lookup is waited for on the calling thread,
 * and the finished result is returned as a completed task. Only the overload taking a period and
 * an index range builds statistics.
 */
using DrabeTia.Glue;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection.Metadata;
using System.Threading.Tasks;
using Privotec.Core;

namespace DrabeTia.Page.Strategy
{
    public class KLineNotIndexIntervalStrategyCommon : IIntervalStatisticsStrategy
    {
        /// <summary>
        /// Set on the first read of Instance. The private constructor leaves no other way to create
        /// an object, and no class outside this one can derive from it.
        /// </summary>
        private static KLineNotIndexIntervalStrategyCommon _instance;
        public static KLineNotIndexIntervalStrategyCommon Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new KLineNotIndexIntervalStrategyCommon();
                }
                return _instance;
            }
        }

        private KLineNotIndexIntervalStrategyCommon()
        {
        }

        public Task<IntervalStatisticsData> CalculateTrendIntervalStatistics(Security security, TradingTrendData data, int startIndex, int endIndex)
        {
            return null;
        }

        public Task<IntervalStatisticsData> CalculateKLineIntervalStatistics(Security security, TradingKLineData data, DateTime startTime, DateTime endTime)
        {
            return null;
        }

        /// <summary>
        /// Before turnover is added there are twelve rows: start, end, high, low, change percent,
        /// change amount, average, amount, amplitude and the three candle counts. Average carries
        /// the start price as StandardValue, like high and low.
        /// </summary>
        public Task<IntervalStatisticsData> CalculateKLineIntervalStatistics(Security security, Period period, TradingKLineData data, int startIndex, int endIndex)
        {
            // ReSharper disable once SuggestVarOrType_BuiltInTypes
            int digit = (int) security.GetCodeDecimal();
            // startIndex and endIndex go to ParseKLineBaseData unchanged. The parsed Volume feeds
            // the turnover below.
            IntervalDataKLine tmpData = IntervalStatisticsTool.ParseKLineBaseData(data.KLineDatas, startIndex,
                endIndex);

            // The header holds the number of bars in the range and the period's date format; the
            // other flags stay at their defaults.
            var result = new IntervalStatisticsData
            {
                Security = security,
                StartTime = tmpData.StartTime,
                EndTime = tmpData.EndTime,
                IntervalCount = tmpData.Count,
                DateTimeFormat = IntervalStatisticsStrategyEx.GetKLineDateTimeFormat(this, period),
                Title = "K线区间统计"
            };
            // Rows sit at indices 0 to 11 with amount at index 7; the insert below depends on
            // amount being there.
            List<BaseStyleItemData> listItemData = new()
            {
                new BaseStyleItemData
                {
                    Title = "起始价",
                    Value = tmpData.StartPrice,
                    ValueFormat = ValueFormat.Price2,
                    ValueColor = ValueColor.Black,
                    Digits = digit
                },
                new BaseStyleItemData
                {
                    Title = "终止价",
                    Value = tmpData.EndPrice,
                    ValueFormat = ValueFormat.Price2,
                    ValueColor = ValueColor.Black,
                    Digits = digit
                },
                new BaseStyleItemData
                {
                    Title = "最高",
                    Value = tmpData.High,
                    ValueFormat = ValueFormat.Price2,
                    ValueColor = ValueColor.Rise,
                    StandardValue = tmpData.StartPrice,
                    Digits = digit
                },
                new BaseStyleItemData
                {
                    Title = "最低",
                    Value = tmpData.Low,
                    ValueFormat = ValueFormat.Price2,
                    ValueColor = ValueColor.Rise,
                    StandardValue = tmpData.StartPrice,
                    Digits = digit
                },
                new BaseStyleItemData
                {
                    Title = "涨跌幅",
                    Value = tmpData.RisePercentage,
                    ValueFormat = ValueFormat.WholeNumber,
                    ValueColor = ValueColor.SolidRise
                },
                new BaseStyleItemData
                {
                    Title = "涨跌值",
                    Value = tmpData.RiseAmount,
                    ValueFormat = ValueFormat.Price2,
                    ValueColor = ValueColor.SolidRise,
                    Digits = digit
                },
                new BaseStyleItemData
                {
                    Title = "均价",
                    Value = tmpData.Average,
                    ValueFormat = ValueFormat.Price2,
                    ValueColor = ValueColor.Rise,
                    StandardValue = tmpData.StartPrice,
                    Digits = digit
                },
                new BaseStyleItemData
                {
                    Title = "金额",
                    Value = tmpData.Money,
                    ValueFormat = ValueFormat.Money,
                    ValueColor = ValueColor.Normal
                },
                new BaseStyleItemData
                {
                    Title = "振幅",
                    Value = tmpData.Amolitude,
                    ValueFormat = ValueFormat.PRatio,
                    ValueColor = ValueColor.Normal
                },
                new BaseStyleItemData
                {
                    Title = "阳线",
                    Value = tmpData.RiseCount,
                    ValueFormat = ValueFormat.Count,
                    ValueColor = ValueColor.Red
                },
                new BaseStyleItemData
                {
                    Title = "阴线",
                    Value = tmpData.FallCount,
                    ValueFormat = ValueFormat.Count,
                    ValueColor = ValueColor.Fall
                },
                new BaseStyleItemData
                {
                    Title = "平线",
                    Value = tmpData.NoChangeCount,
                    ValueFormat = ValueFormat.Count,
                    ValueColor = ValueColor.Normal
                }
            };
            // Reading Result blocks the calling thread until GetChangeRate finishes. A failure
            // surfaces here as an AggregateException, thrown from this call, instead of travelling
            // inside the returned task.
            double changeRate = IntervalStatisticsTool.GetChangeRate(security, tmpData.Volume).Result;
            // Inserting at 7 puts turnover after average and before amount. Amount shifts to 8,
            // amplitude to 9 and the candle counts to 10 to 12, giving thirteen rows.
            listItemData.Insert(7, new BaseStyleItemData
            {
                Title = "换手",
                Value = changeRate,
                ValueFormat = ValueFormat.PRatio,
                ValueColor = ValueColor.Normal
            });
            result.IntervalData = listItemData;
            // A completed task; all waiting has already happened above.
            return Task.FromResult(result);
        }
    }
}
