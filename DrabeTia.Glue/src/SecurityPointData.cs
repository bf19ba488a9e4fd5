/*
 * One minute point of an intraday trend line: time, latest and previous latest price, the volume
 * and amount of the minute and their running sums, average price, previous close and the lead
 * line value.
 */
using System;

namespace DrabeTia.Glue
{
    /// <summary>
    /// 分时点数据
    /// </summary>
    public class SecurityPointData
    {
        public int Index { get; set; }
        public DateTime TradingTime { get; set; }
        public double TradingLatest { get; set; } = double.NaN;
        public double TradingPreLatest { get; set; } = double.NaN;
        public double TradingVolume { get; set; } = double.NaN;
        public double TradingAmount { get; set; } = double.NaN;
        public double TradingSumVolume { get; set; } = double.NaN;
        public double TradingSumAmount { get; set; } = double.NaN;
        public double TradingAverage { get; set; } = double.NaN;
        public double TradingPreClose { get; set; } = double.NaN;
        public double TradingHlz { get; set; } = double.NaN;
    }
}
