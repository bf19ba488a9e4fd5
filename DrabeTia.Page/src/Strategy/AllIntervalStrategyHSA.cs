/*
 * Builds the interval statistics panels for a range picked on an intraday chart or a K-line chart
 * of a security. Each calculation parses the selected index range through IntervalStatisticsTool
 * and copies the parsed figures into an ordered list of labelled rows, each with a format and a
 * color. It then awaits the market-index comparison, the sector comparison and the turnover, and
 * splices those rows into fixed positions. The final row order depends on the order of the
 * inserts, so the initial list and the insert indices must change together. One lazily created
 * instance is shared through Instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Privotec.Core;
using DrabeTia.Glue;

namespace DrabeTia.Page.Strategy
{
    public class AllIntervalStrategyHSA : IIntervalStatisticsStrategy
    {
        /// <summary>
        /// Stays null until Instance is first read, which creates the object.
        /// </summary>
        private static AllIntervalStrategyHSA _instance;
        public static AllIntervalStrategyHSA Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new AllIntervalStrategyHSA();
                }
                return _instance;
            }
        }

        /// <summary>
        /// Private, so Instance is the only way to get an object and no class outside this one can
        /// derive from it.
        /// </summary>
        private AllIntervalStrategyHSA()
        {
        }

        /// <summary>
        /// Intraday range: the result holds twelve rows in this order: start, end, high, low,
        /// average, amplitude, change percent, change amount, market comparison, sector comparison,
        /// amount and turnover.
        /// </summary>
        public virtual async Task<IntervalStatisticsData> CalculateTrendIntervalStatistics(Security security,
            TradingTrendData data, int startIndex, int endIndex)
        {
            //解析列表数据  
            int digit = (int) security.GetCodeDecimal();
            // Only the point values are passed, with the indices unchanged, so startIndex and
            // endIndex count positions in the order PointDatas enumerates. The parsed object
            // supplies the times, count, prices, volume and money that every row below reads.
            IntervalDataBase tmpData = IntervalStatisticsTool.ParseTrendBaseData(
                data.PointDatas.Select(t => t.Value).ToList(),
                startIndex, endIndex);
            // Intraday results use a fixed month-day hour-minute format and switch off the second
            // list and interval updating; the K-line method leaves those flags at their defaults.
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
            // Nine rows at indices 0 to 8, with amount last at index 8. The inserts below rely on
            // this layout.
            List<BaseStyleItemData> listItemData = new()
            {
                new BaseStyleItemData
                {
                    // Start and end price use the fixed Black color. The high, low and average
                    // rows further down also pass the start price as StandardValue.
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
                    Title = "均价",
                    Value = tmpData.Average,
                    ValueFormat = ValueFormat.Price2,
                    ValueColor = ValueColor.Rise,
                    StandardValue = tmpData.StartPrice,
                    Digits = digit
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
            // The market comparison covers StartTime to EndTime of the parsed range and passes
            // false as the last argument, where the K-line method passes true.
            double mainCompare =
                await IntervalStatisticsTool.GetMainCompareData(security, result.StartTime, result.EndTime, false);
            // Inserting at 8 puts the market comparison before amount, which moves to index 9.
            listItemData.Insert(8, new BaseStyleItemData
            {
                Title = "大盘对比",
                Value = mainCompare,
                ValueFormat = ValueFormat.PRatio,
                ValueColor = ValueColor.Normal
            });
            // Awaited after the market comparison, so the two lookups run one after the other, not
            // at the same time.
            double industyCompare = await IntervalStatisticsTool.GetIndustyCompare(security, result.StartTime,
                result.EndTime);
            // Index 9 lands right after the market row only because that row was inserted first.
            // With the two inserts swapped, the sector row would end up after amount.
            listItemData.Insert(9, new BaseStyleItemData
            {
                Title = "行业对比",
                Value = industyCompare,
                ValueFormat = ValueFormat.PRatio,
                ValueColor = ValueColor.Normal
            });
            // Turnover is derived from the volume of the parsed range rather than from its times.
            double changeRate = await IntervalStatisticsTool.GetChangeRate(security, tmpData.Volume);
            // Appended as the twelfth row, after amount, which now sits at index 10.
            listItemData.Add(new BaseStyleItemData
            {
                Title = "换手",
                Value = changeRate,
                ValueFormat = ValueFormat.PRatio,
                ValueColor = ValueColor.Normal
            });
            result.IntervalData = listItemData;
            return result;
        }

        /// <summary>
        /// Same flow as the intraday method, but the rows add rising, falling and flat candle
        /// counts. The comparisons start at tmpData.PreTime instead of the first bar's StartTime.
        /// </summary>
        public async Task<IntervalStatisticsData> CalculateKLineIntervalStatistics(Security security, Period period,
            TradingKLineData data, int startIndex, int endIndex)
        {
            // ReSharper disable once SuggestVarOrType_BuiltInTypes
            int digit = (int) security.GetCodeDecimal();
            // ParseKLineBaseData works on the K-line list directly and also supplies PreTime and
            // the three candle counts.
            IntervalDataKLine tmpData = IntervalStatisticsTool.ParseKLineBaseData(data.KLineDatas, startIndex,
                endIndex);

            // The date format is chosen by GetKLineDateTimeFormat from this strategy and the
            // period, instead of the fixed intraday format.
            var result = new IntervalStatisticsData
            {
                Security = security,
                StartTime = tmpData.StartTime,
                EndTime = tmpData.EndTime,
                IntervalCount = tmpData.Count,
                DateTimeFormat = IntervalStatisticsStrategyEx.GetKLineDateTimeFormat(this, period),
                Title = "K线区间统计"
            };
            // Twelve rows at indices 0 to 11: the nine shared with the intraday panel, with amount
            // at 8, then the rising, falling and flat counts at 9 to 11.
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
                    Title = "均价",
                    Value = tmpData.Average,
                    ValueFormat = ValueFormat.Price2,
                    ValueColor = ValueColor.Rise,
                    StandardValue = tmpData.StartPrice,
                    Digits = digit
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
            // Starts at PreTime rather than result.StartTime, and passes the period and true.
            double mainCompare =
                await IntervalStatisticsTool.GetMainCompareDataKLine(security, period, tmpData.PreTime, result.EndTime, true);
            // At index 8 the market row goes before amount; amount and the three counts each move
            // down by one.
            listItemData.Insert(8, new BaseStyleItemData
            {
                Title = "大盘对比",
                Value = mainCompare,
                ValueFormat = ValueFormat.PRatio,
                ValueColor = ValueColor.Normal
            });
            double industyCompare = await IntervalStatisticsTool.GetIndustyCompareKLine(security, period,
                tmpData.PreTime, result.EndTime);
            // The sector row at 9 follows the market row. Amount is now at 10 and the rising count
            // at 11.
            listItemData.Insert(9, new BaseStyleItemData
            {
                Title = "行业对比",
                Value = industyCompare,
                ValueFormat = ValueFormat.PRatio,
                ValueColor = ValueColor.Normal
            });
            double changeRate = await IntervalStatisticsTool.GetChangeRate(security, tmpData.Volume);
            // Trace: 12 rows plus market and sector give 14, with amount at 10. Inserting turnover
            // at 11 yields 15 rows, placing turnover after amount and before the rising, falling
            // and flat counts.
            listItemData.Insert(11, new BaseStyleItemData
            {
                Title = "换手",
                Value = changeRate,
                ValueFormat = ValueFormat.PRatio,
                ValueColor = ValueColor.Normal
            });
            result.IntervalData = listItemData;
            return result;
        }

        public virtual Task<IntervalStatisticsData> CalculateKLineIntervalStatistics(Security security, TradingKLineData data, DateTime startTime, DateTime endTime)
        {
            return null;
        }
    }
}
