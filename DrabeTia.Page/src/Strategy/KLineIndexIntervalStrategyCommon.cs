/*
 * Computes K-line range statistics without any further lookups: no market or sector comparison, no
 * turnover and no average price. The result is therefore built synchronously and handed back as an
 * already completed task. Rows come straight from the parsed range in a fixed order of eleven. The
 * intraday and time-range calculations throw NotSupportedException. The constructor is protected
 * so day-line subclasses can reuse the calculation while each keeps its own shared instance.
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
    public class KLineIndexIntervalStrategyCommon : IIntervalStatisticsStrategy
    {
        /// <summary>
        /// Holds only an object of this exact class. Subclasses keep their own fields, so this
        /// Instance never returns a subclass object.
        /// </summary>
        private static KLineIndexIntervalStrategyCommon _instance;
        public static KLineIndexIntervalStrategyCommon Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new KLineIndexIntervalStrategyCommon();
                }
                return _instance;
            }
        }

        /// <summary>
        /// Protected rather than private so that subclasses can be constructed; outside code still
        /// gets objects only through Instance.
        /// </summary>
        protected KLineIndexIntervalStrategyCommon()
        {
        }

        /// <summary>
        /// Throws at the moment of the call rather than returning a faulted task, because the
        /// method is not async.
        /// </summary>
        public Task<IntervalStatisticsData> CalculateTrendIntervalStatistics(Security security, TradingTrendData data, int startIndex, int endIndex)
        {
            throw new NotSupportedException();
        }

        public Task<IntervalStatisticsData> CalculateKLineIntervalStatistics(Security security, TradingKLineData data, DateTime startTime, DateTime endTime)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Fills eleven rows in this order: start, end, high, low, change percent, change amount,
        /// amount, amplitude, then the rising, falling and flat counts.
        /// </summary>
        public Task<IntervalStatisticsData> CalculateKLineIntervalStatistics(Security security, Period period, TradingKLineData data, int startIndex, int endIndex)
        {
            // ReSharper disable once SuggestVarOrType_BuiltInTypes
            int digit = (int) security.GetCodeDecimal();
            // The parsed range supplies every figure and nothing else is fetched, so nothing needs
            // to be awaited.
            IntervalDataKLine tmpData = IntervalStatisticsTool.ParseKLineBaseData(data.KLineDatas, startIndex,
                endIndex);

            // HasSecondList and CanUpdateInterval keep their defaults here, and the date format
            // depends on the given period.
            var result = new IntervalStatisticsData
            {
                Security = security,
                StartTime = tmpData.StartTime,
                EndTime = tmpData.EndTime,
                IntervalCount = tmpData.Count,
                DateTimeFormat = IntervalStatisticsStrategyEx.GetKLineDateTimeFormat(this, period),
                Title = "K线区间统计"
            };
            // Amplitude sits after amount here, not after average as in the full HSA panel. The
            // display order is simply the list order.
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
            result.IntervalData = listItemData;
            // Task.FromResult gives a completed task, so a caller that awaits it continues without
            // yielding.
            return Task.FromResult(result);
        }
    }
}
