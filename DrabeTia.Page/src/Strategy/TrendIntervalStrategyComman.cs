/*
 * Computes intraday range statistics from only the figures found in the parsed range: start and
 * end price, high, low, change and amount. It adds no average, amplitude, comparisons or turnover.
 * The point values are parsed by IntervalStatisticsTool and turned into rows synchronously, and
 * the result is returned as a completed task. The constructor is protected so
 * TrendIndexIntervalStrategyMainHS can reuse this calculation with its own shared instance.
 */
using System.Threading.Tasks;
using DrabeTia.Glue;
using System;
using System.Collections.Generic;
using System.Linq;
using Privotec.Core;

namespace DrabeTia.Page.Strategy
{
    public class TrendIntervalStrategyComman: IIntervalStatisticsStrategy
    {
        /// <summary>
        /// Holds only a base-class object; the subclass's Instance keeps its own separate field.
        /// </summary>
        private static TrendIntervalStrategyComman _instance;
        public static TrendIntervalStrategyComman Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new TrendIntervalStrategyComman();
                }
                return _instance;
            }
        }

        protected TrendIntervalStrategyComman()
        {
        }
        
        /// <summary>
        /// Same parsing and header as the full HSA intraday calculation, but the rows stop after
        /// amount and nothing is awaited.
        /// </summary>
        public Task<IntervalStatisticsData> CalculateTrendIntervalStatistics(Security security, TradingTrendData data, int startIndex, int endIndex)
        {
            //解析列表数据  
            int digit = (int) security.GetCodeDecimal();
            // Only the values of PointDatas are kept, so the indices count positions in its
            // enumeration order, not times.
            IntervalDataBase tmpData = IntervalStatisticsTool.ParseTrendBaseData(
                data.PointDatas.Select(t => t.Value).ToList(),
                startIndex, endIndex);
            // Fixed month-day hour-minute format, with the second list and interval updating
            // switched off.
            var result = new IntervalStatisticsData
            {
                Security = security,
                StartTime = tmpData.StartTime,
                EndTime = tmpData.EndTime,
                HasSecondList = false,
                IntervalCount = tmpData.Count,
                CanUpdateInterval = false,
                DateTimeFormat = "MM-dd HH:mm",
                Title = "分时区间统计"
            };
            // Seven rows: start, end, high, low, change percent, change amount and amount. High
            // and low carry the start price as StandardValue.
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
                }
            };
            result.IntervalData = listItemData;
            // Wrapped in a completed task so the method fits the Task-returning interface without
            // awaiting anything.
            return Task.FromResult(result);
        }

        public Task<IntervalStatisticsData> CalculateKLineIntervalStatistics(Security security, TradingKLineData data, DateTime startTime,
            DateTime endTime)
        {
            return null;
        }

        public Task<IntervalStatisticsData> CalculateKLineIntervalStatistics(Security security, Period period, TradingKLineData data, int startIndex, int endIndex)
        {
            return null;
        }
    }
}
